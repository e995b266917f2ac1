/*
 * Turns a FrameMask into a DrawnMask with the given colour and name, marked Active when it is
 * created.
 */
using BrisaVo.App.Masks;
using BrisaVo.SDK.Models;

namespace ZENREVEX.Application.AppCore.Extensions
{
    public static class MaskExtension
    {
        public static DrawnMask Convert(this FrameMask mask, System.Drawing.Color color, string name)
        {
            return new DrawnMask(mask, color, name) { Active = true };
        }
    }
}

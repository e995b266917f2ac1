/*
 * An immutable pair naming one mask in one frame, taking the mask number from DrawnMask.No.
 */
using BrisaVo.App.Masks;

namespace ZENREVEX.Application.AppCore.Formula
{
    internal struct FormulaSpot
    {
        public readonly int FrameNo;
        public readonly int MaskNo;

        public FormulaSpot(DrawnMask mask, int frameNo)
        {
            MaskNo = mask.No;
            FrameNo = frameNo;
        }
    }
}

/*
 * Formula results for one frame: session time, a Cog point and mask slices.
 */
using BrisaVo.App.Models;

namespace ZENREVEX.Application.AppCore.Formula
{
    public interface IFormulaFrame
    {
        double SessionTime { get; set; }
        PointD Cog { get; set; }
        FormulaMaskSlice[] Slices { get; }
    }
}

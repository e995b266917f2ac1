/*
 * Holds one frame's formula results: a centre of gravity, one slice per mask, and a session time
 * that starts at -1. ToString shows only the first slice's weight.
 */
using BrisaVo.App.Models;

namespace ZENREVEX.Application.AppCore.Formula
{
    public class FormulaFrame : IFormulaFrame
    {
        public PointD Cog { get; set; }

        public FormulaMaskSlice[] Slices { get; }

        public double SessionTime { get; set; } = -1;

        public FormulaFrame(int maskCount)
        {
            Slices = new FormulaMaskSlice[maskCount];
        }

        public override string ToString()
        {
            if (Slices.Length == 0)
            {
                return "No Slices";
            }

            var slice = Slices[0];
            return $"Weight={slice.Weight}";
        }
    }
}

/*
 * Pairs a raw data frame with the FormulaFrame that calculators fill in for it.
 */
using BrisaVo.SDK.Models;

namespace ZENREVEX.Application.AppCore.Formula
{
    public class FormulaCalcTarget
    {
        public IDataFrame Frame { get; set; }
        public FormulaFrame FormulaFrame { get; set; }
    }
}

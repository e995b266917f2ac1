/*
 * One calculation step that writes its results into a FormulaCalcTarget.
 */
namespace ZENREVEX.Application.AppCore.Formula
{
    public interface IFormula
    {
        void Calc(FormulaCalcTarget target);
    }
}

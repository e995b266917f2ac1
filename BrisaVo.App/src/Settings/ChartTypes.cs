/*
 * Chart types; the enum declares no values.
 */
namespace BrisaVo.App.Settings
{
    public enum ChartTypes
    {
    }
}

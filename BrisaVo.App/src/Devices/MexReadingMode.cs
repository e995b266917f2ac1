/*
 * Mat reading modes, saved in MexSettings as their integer value.
 */
namespace BrisaVo.App.Devices
{
    public enum MexReadingMode
    {
        Batch,
        Speed
    }
}

// Stand-in for the device maker's SDK: what a frame's values measure.
namespace BrisaVo.SDK.Models
{
    public enum BrisaVoDataUnits
    {
        /// <summary>
        /// Raw device counts.
        /// </summary>
        Original,
        Base,
        Pressure
    }
}

// Stand-in for the device maker's SDK: one frame of sensor values, row by row (index y * Width + x).
namespace BrisaVo.SDK.Models
{
    public interface IDataFrame : IFrame<ushort>, IDataFrameInfo
    {
        /// <summary>
        /// Raw units per display unit.
        /// </summary>
        double Scale { get; }
        BrisaVoDataUnits Units { get; }
        int GainDelay { get; }
        ushort[] GetArray();
    }
}

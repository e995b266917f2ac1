// Stand-in for the device maker's SDK: a sensor's calibration, saved with the binary serializer (.mxc).
using System.Collections.Generic;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Calibration
{
    [SerializationGuid("DD60CBC6-2B6E-4875-B0BF-4D8EBF162685")]
    [SerializationVersion(1)]
    public class SensorCalibration : ISensorCalibration, IMxSerializable
    {
        protected SensorCalibration(MxSerializationInfo info)
        {
            ActiveMask = (FrameMask)info.GetValue("activeMask");
            HealMask = (FrameMask)info.GetValue("healMask");
            Frames = new List<ICalibrationFrame>((ICalibrationFrame[])info.GetValue("frames"));
        }

        public FrameMask ActiveMask { get; set; }
        public FrameMask HealMask { get; set; }
        public IList<ICalibrationFrame> Frames { get; }

        public void GetObjectData(MxSerializationInfo info)
        {
            var frames = new ICalibrationFrame[Frames.Count];
            Frames.CopyTo(frames, 0);
            info.AddValue("activeMask", ActiveMask);
            info.AddValue("healMask", HealMask);
            info.AddValue("frames", frames);
        }
    }
}

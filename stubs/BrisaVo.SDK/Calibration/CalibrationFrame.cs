// Stand-in for the device maker's SDK: a frame kept in a sensor calibration, with the pressure it was
// read under.
using System;
using System.Drawing;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Calibration
{
    [SerializationGuid("5CB6D894-77EC-4874-BF33-BDC00D4450BF")]
    [SerializationVersion(1)]
    public class CalibrationFrame : Frame, ICalibrationFrame
    {
        public CalibrationFrame(IDataFrame source, CalibrationFrameType type, double psi)
            : base(new Size(source.Width, source.Height), source.TimeStamp, source.GainDelay)
        {
            Array.Copy(source.GetArray(), data, data.Length);
            Scale = source.Scale;
            Units = source.Units;
            Type = type;
            Psi = psi;
        }

        protected CalibrationFrame(MxSerializationInfo info) : base(info)
        {
            Type = (CalibrationFrameType)info.GetInt32("type");
            Psi = (double)info.GetValue("psi");
        }

        public CalibrationFrameType Type { get; }
        public double Psi { get; }

        public object Clone()
        {
            return new CalibrationFrame(this, Type, Psi);
        }

        public override void GetObjectData(MxSerializationInfo info)
        {
            base.GetObjectData(info);
            info.AddValue("type", (int)Type);
            info.AddValue("psi", Psi);
        }
    }
}

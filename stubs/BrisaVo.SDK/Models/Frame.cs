// Stand-in for the device maker's SDK: a frame of sensor values, row by row (index y * Width + x).
using System;
using System.Drawing;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Models
{
    [SerializationGuid("15E3A865-D455-4DE0-A458-17CF8A853A28")]
    [SerializationVersion(1)]
    public class Frame : IDataFrame, IMxSerializable
    {
        protected ushort[] data;
        protected int width;
        protected int height;

        public Frame(Size size, DateTime timeStamp, int gainDelay)
        {
            width = size.Width;
            height = size.Height;
            data = new ushort[width * height];
            TimeStamp = timeStamp;
            GainDelay = gainDelay;
            Scale = 1;
            Units = BrisaVoDataUnits.Original;
        }

        protected Frame(MxSerializationInfo info)
        {
            width = info.GetInt32("width");
            height = info.GetInt32("height");
            data = (ushort[])info.GetValue("data");
            TimeStamp = (DateTime)info.GetValue("time");
            GainDelay = info.GetInt32("gainDelay");
            Scale = (double)info.GetValue("scale");
            Units = (BrisaVoDataUnits)info.GetInt32("units");
        }

        public int Width => width;
        public int Height => height;
        public DateTime TimeStamp { get; }
        public int GainDelay { get; }
        public double Scale { get; set; }
        public BrisaVoDataUnits Units { get; set; }

        public ushort Get(int x, int y)
        {
            return data[y * width + x];
        }

        public void Set(int x, int y, ushort value)
        {
            data[y * width + x] = value;
        }

        /// <summary>
        /// The frame's own array, not a copy.
        /// </summary>
        public ushort[] GetArray()
        {
            return data;
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("width", width);
            info.AddValue("height", height);
            info.AddValue("data", data);
            info.AddValue("time", TimeStamp);
            info.AddValue("gainDelay", GainDelay);
            info.AddValue("scale", Scale);
            info.AddValue("units", (int)Units);
        }
    }
}

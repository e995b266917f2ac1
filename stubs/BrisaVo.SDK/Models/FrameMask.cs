// Stand-in for the device maker's SDK: a true/false mask over a frame's sensels, row by row
// (index y * width + x).
using System;
using System.Drawing;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.SDK.Models
{
    [SerializationGuid("A1B32421-D6C7-4EA8-928F-6F44B5EACC58")]
    [SerializationVersion(1)]
    public class FrameMask : IFrame<bool>, IMxSerializable
    {
        protected bool[] data;
        protected int width;
        protected int height;

        public FrameMask(Size size)
        {
            width = size.Width;
            height = size.Height;
            data = new bool[width * height];
        }

        public FrameMask(FrameMask source) : this(source.Size)
        {
            Array.Copy(source.data, data, data.Length);
        }

        /// <summary>
        /// True where the calibration frame holds a value other than 0.
        /// </summary>
        public FrameMask(ICalibrationFrame frame) : this(new Size(frame.Width, frame.Height))
        {
            var values = frame.GetArray();
            for (var i = 0; i < data.Length; i++)
            {
                data[i] = values[i] != 0;
            }
        }

        protected FrameMask(MxSerializationInfo info)
        {
            width = info.GetInt32("width");
            height = info.GetInt32("height");
            data = (bool[])info.GetValue("data");
        }

        public int Width => width;
        public int Height => height;
        public Size Size => new Size(width, height);

        public bool Get(int x, int y)
        {
            return data[y * width + x];
        }

        public void Set(int x, int y, bool value)
        {
            data[y * width + x] = value;
        }

        /// <summary>
        /// The mask's own array, not a copy.
        /// </summary>
        public bool[] GetArray()
        {
            return data;
        }

        /// <summary>
        /// A new mask, true where this one is false.
        /// </summary>
        public FrameMask Invert()
        {
            var result = new FrameMask(Size);
            for (var i = 0; i < data.Length; i++)
            {
                result.data[i] = !data[i];
            }
            return result;
        }

        public static FrameMask Or(FrameMask a, FrameMask b)
        {
            var result = new FrameMask(a.Size);
            for (var i = 0; i < result.data.Length; i++)
            {
                result.data[i] = a.data[i] || b.data[i];
            }
            return result;
        }

        /// <summary>
        /// Keeps only the cells that are also true in the other mask.
        /// </summary>
        public void And(FrameMask other)
        {
            for (var i = 0; i < data.Length; i++)
            {
                data[i] = data[i] && other.data[i];
            }
        }

        public static void Copy(FrameMask source, FrameMask dest)
        {
            Array.Copy(source.data, dest.data, source.data.Length);
        }

        /// <summary>
        /// Only DrawnMask's override is called.
        /// </summary>
        public virtual FrameMask applyOffsetAndCut(Point location, Size size)
        {
            throw new NotSupportedException();
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("width", width);
            info.AddValue("height", height);
            info.AddValue("data", data);
        }
    }
}

// Stand-in for the device maker's SDK: a true/false mask over a frame's sensels, row by row
// (index y * width + x).
using System;
using System.Drawing;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Exceptions;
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
            checkSameSize(a, b);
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
            checkSameSize(this, other);
            for (var i = 0; i < data.Length; i++)
            {
                data[i] = data[i] && other.data[i];
            }
        }

        public static void Copy(FrameMask source, FrameMask dest)
        {
            checkSameSize(source, dest);
            Array.Copy(source.data, dest.data, source.data.Length);
        }

        public virtual FrameMask applyOffsetAndCut(Point location, Size size)
        {
            if (location.X == 0 && location.Y == 0 && size.Width == width && size.Height == height)
            {
                return this;
            }
            if (location.X < 0 || location.Y < 0 || location.X + size.Width > width || location.Y + size.Height > height)
            {
                throw new MxWrongFrameSizeException($"Can't cut a mask of size ({size.Width},{size.Height}) at ({location.X},{location.Y}) from a mask of size ({width},{height}).");
            }
            var result = new FrameMask(size);
            for (var y = 0; y < size.Height; y++)
            {
                Array.Copy(data, (location.Y + y) * width + location.X, result.data, y * size.Width, size.Width);
            }
            return result;
        }

        public virtual void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("width", width);
            info.AddValue("height", height);
            info.AddValue("data", data);
        }

        private static void checkSameSize(FrameMask a, FrameMask b)
        {
            if (a.width != b.width || a.height != b.height)
            {
                throw new MxWrongFrameSizeException($"Masks of size ({a.width},{a.height}) and ({b.width},{b.height}) don't match.");
            }
        }
    }
}

/*
 * Keeps a session's frames in a list and locks that list on each frame access, together with the
 * session's name, units, frame size, device and mask selections. Ranges are given as From and
 * Count. GetObjectData writes the same keys that the protected constructor reads back.
 */
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Sessions
{
    /// <summary>
    /// Frames in time order; the recorder adds frames while others read, so every frame access is locked.
    /// </summary>
    [SerializationGuid("66CD1226-6DC5-4E0C-84E8-71269B04B274")]
    [SerializationVersion(1)]
    public class SessionData : ISessionData, IMxSerializable
    {
        /// <summary>
        /// This list is also the lock object for every frame access.
        /// </summary>
        private readonly List<IDataFrame> _frames = new List<IDataFrame>();

        public SessionData(Size frameSize, string name, BrisaVoDataUnits units)
        {
            FrameSize = frameSize;
            Name = name;
            Units = units;
            // A new session starts with one mask that covers the whole frame.
            Selections = new DrawnMaskCollection(DrawnMask.CreateFullFrameMask(frameSize));
        }

        protected SessionData(MxSerializationInfo info)
        {
            Name = info.GetString("name");
            Units = (BrisaVoDataUnits)info.GetInt32("units");
            FrameSize = new Size(info.GetInt32("width"), info.GetInt32("height"));
            Device = (IMexDevice)info.GetValue("device");
            Selections = (DrawnMaskCollection)info.GetValue("selections");
            // Frames are read back in the order they were stored.
            _frames.AddRange(((IEnumerable)info.GetValue("frames")).Cast<IDataFrame>());
        }

        public string Name { get; set; }
        public BrisaVoDataUnits Units { get; }
        public IMexDevice Device { get; set; }
        public Size FrameSize { get; }
        public DrawnMaskCollection Selections { get; private set; }

        public int FramesCount
        {
            get
            {
                lock (_frames)
                {
                    return _frames.Count;
                }
            }
        }

        public void AddFrame(IDataFrame frame)
        {
            lock (_frames)
            {
                _frames.Add(frame);
            }
        }

        public IDataFrame GetFrame(int index)
        {
            lock (_frames)
            {
                return _frames[index];
            }
        }

        /// <summary>
        /// A frame serves as its own info, so this behaves like GetFrame, with the same locking and
        /// index checks.
        /// </summary>
        public IDataFrameInfo GetFrameInfo(int index)
        {
            return GetFrame(index);
        }

        /// <summary>
        /// GetRange copies the list of references, not the frames themselves, and throws
        /// ArgumentException past the end: From 10 with Count 5 on 12 frames throws.
        /// </summary>
        public IList<IDataFrame> GetFrames(Range range)
        {
            lock (_frames)
            {
                return _frames.GetRange(range.From, range.Count);
            }
        }

        public ISessionData Copy(Range range)
        {
            // The copy shares the device and, through GetFrames, the frame objects.
            var result = new SessionData(FrameSize, Name, Units) { Device = Device };
            result._frames.AddRange(GetFrames(range));
            // This replaces the full-frame mask the constructor made, so the copy holds only
            // copies of this session's masks, each keeping its No.
            result.Selections = new DrawnMaskCollection();
            foreach (var mask in Selections)
            {
                result.Selections.Add(new DrawnMask(mask) { No = mask.No });
            }
            return result;
        }

        public void RemoveRange(Range range)
        {
            lock (_frames)
            {
                // Later frames move down after the removal, so any indices held elsewhere shift.
                _frames.RemoveRange(range.From, range.Count);
            }
        }

        public void GetObjectData(MxSerializationInfo info)
        {
            info.AddValue("name", Name);
            info.AddValue("units", (int)Units);
            info.AddValue("width", FrameSize.Width);
            info.AddValue("height", FrameSize.Height);
            info.AddValue("device", Device);
            info.AddValue("selections", Selections);
            lock (_frames)
            {
                // ToArray takes a snapshot under the lock, so frames added while saving are not
                // written.
                info.AddValue("frames", _frames.ToArray());
            }
        }
    }
}

/*
 * Session contract: frames by index or by Range, a fixed frame size, masks in Selections, and
 * copying or removing a range.
 */
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Sessions
{
    public interface ISessionData
    {
        string Name { get; set; }
        BrisaVoDataUnits Units { get; }
        IMexDevice Device { get; }
        int FramesCount { get; }
        Size FrameSize { get; }
        DrawnMaskCollection Selections { get; }
        IDataFrame GetFrame(int index);
        IDataFrameInfo GetFrameInfo(int index);
        IList<IDataFrame> GetFrames(Range range);
        /// <summary>
        /// Returns a new session that holds the frames in the range and leaves the source
        /// unchanged.
        /// </summary>
        ISessionData Copy(Range range);
        void RemoveRange(Range range);
    }
}

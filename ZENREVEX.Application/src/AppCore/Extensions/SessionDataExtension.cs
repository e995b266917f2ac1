/*
 * Time helpers for session data, all measured against the timestamp of frame 0: a frame's offset
 * from the start, the start and end times, and the total duration. They need at least one frame,
 * because with FramesCount 0 the end and duration calls ask for frame -1.
 */
using System;
using BrisaVo.App.Sessions;

namespace ZENREVEX.Application.AppCore.Extensions
{
    public static class SessionDataExtension
    {
        public static TimeSpan GetTimeFromStart(this ISessionData session, int frameNumber)
        {
            var firstInfo = session.GetFrameInfo(0);
            var info = session.GetFrameInfo(frameNumber);
            return info.TimeStamp.Subtract(firstInfo.TimeStamp);
        }

        public static TimeSpan GetTimeFromStart(this ISessionData session, BrisaVo.SDK.Models.IDataFrame frame)
        {
            var firstInfo = session.GetFrameInfo(0);
            // Uses the frame's own timestamp, so the frame is not looked up in this session.
            return frame.TimeStamp.Subtract(firstInfo.TimeStamp);
        }

        public static DateTime GetStartTime(this ISessionData session)
        {
            var firstInfo = session.GetFrameInfo(0);
            return firstInfo.TimeStamp;
        }

        public static DateTime GetEndTime(this ISessionData session)
        {
            var info = session.GetFrameInfo(session.FramesCount - 1);
            return info.TimeStamp;
        }

        public static TimeSpan GetDurationTime(this ISessionData session)
        {
            return session.GetTimeFromStart(session.FramesCount - 1);
        }
    }
}

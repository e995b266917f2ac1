using System;
using System.Collections.Generic;
using System.Drawing;
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Models;
using ZENREVEX.Application.AppCore.Formula;
using Range = BrisaVo.App.Models.Range;

namespace ZENREVEX.Application.AppCore.Sessions
{
    public interface ISession : ISessionStore
    {
        string PathToVideo { get; set; }
        int Id { get; }

        /// <summary>
        /// Current frame number in the session
        /// </summary>
        int CurrentFrameNo { get; set; }

        /// <summary>
        /// Number of the session frames
        /// </summary>
        int FramesCount { get; }

        /// <summary>
        /// Get session duration In seconds
        /// </summary>
        /// <returns></returns>
        double GetDurationInSec();

        /// <summary>
        /// Find the frame number by current time
        /// </summary>
        /// <param name="timeInSession">Time from the session start</param>
        /// <returns></returns>
        int FindFrameNoByTime(double timeInSession);

        /// <summary>
        /// Flag shows if the session was saved
        /// </summary>
        bool IsSaved { get; set; }

        string Name { get; set; }

        /// <summary>
        /// Get the scale factor
        /// </summary>
        double Scale { get; }

        IFormulaPack FormulaPack { get; }

        IMexDevice Device { get; }

        DrawnMaskCollection Masks { get; }

        BrisaVoDataUnits DataUnits { get; }

        Size FrameSize { get; }

        IDataFrame GetFrame(int index);

        IDataFrame GetFrame();

        IList<IDataFrame> GetFrames(Range range);

        IDataFrameInfo GetFrameInfo(int frameNumber);

        DateTime GetStartTime();

        ISession Copy(Range range);

        void Remove(Range range);
    }
}

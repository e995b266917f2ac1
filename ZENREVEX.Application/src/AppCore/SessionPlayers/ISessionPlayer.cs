using System;
using System.Collections.Generic;
using BrisaVo.App.Devices;
using BrisaVo.App.Sessions;
using ZENREVEX.Application.AppCore.Painters;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    public interface ISessionPlayer : IDisposable
    {
        PlayerStatus Status { get; }

        /// <summary>
        /// Get the session from the player
        /// </summary>
        /// <returns></returns>
        ISession GetSession();

        #region Session control

        /// <summary>
        /// Get current session frame position
        /// </summary>
        int CurrentPosition { get; }

        /// <summary>
        /// Set current session frame position
        /// </summary>
        void SetCurrentPosition(int newPosition);

        void GoToLastFrame();

        /// <summary>
        /// Check if there is same session in the player
        /// </summary>
        /// <returns></returns>
        bool HasSession();

        /// <summary>
        /// Force redrawing of the last played position 
        /// </summary>
        void ReDraw();

        /// <summary>
        /// Refresh the player. Recalc formulas for the session.
        /// </summary>
        void Refresh();

        #endregion

        #region Session rebuilding

        void Rebuild(IMexDevice device);
        void Rebuild();

        #endregion

        #region Record and replay control

        /// <summary>
        /// Replay the current session
        /// </summary>
        /// <param name="forward"></param>
        void Replay(bool forward);

        /// <summary>
        /// Set the session. Ready for replay.
        /// </summary>
        /// <param name="session"></param>
        void LoadSession(ISession session);

        /// <summary>
        /// Set the session by data. Ready for replay.
        /// </summary>
        /// <param name="data"></param>
        void LoadSession(ISessionData data);

        /// <summary>
        /// Prepare to record. Set the session and the device for recording.
        /// </summary>
        /// <param name="initDevice">New device</param>
        /// <param name="sessionName">Session name</param>
        /// <returns>True of device initialization has been completed successfully</returns>
        ISessionRecordingStarter PrepareToRecord(IMexDevice initDevice, string sessionName);

        /// <summary>
        /// Stop player actions
        /// </summary>
        void Stop();

        #endregion

        void AddPainter(IPlayerPerformer playerPerformer);
        IPlayerPerformer RemovePainter(string name);

        IPlayerPerformer GetPainter(string name);

        IList<IPlayerPerformer> GetPainters();
    }
}

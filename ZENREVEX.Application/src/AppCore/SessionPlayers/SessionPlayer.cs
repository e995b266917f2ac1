/*
 * Coordinates one current session with a list of named painters, driving live recording, replay
 * and manual frame stepping. Recording and replay each run through a recorder or playback object,
 * while a background draw thread polls the session's current frame every 50 ms. It hands that
 * frame to the active painters on the UI thread. The status field, the frame number stored on the
 * session and the two drawing flags are shared by that thread, UI commands and completion
 * callbacks. Recording needs PrepareToRecord first, and its returned starter begins the work;
 * every finished or failed run ends in Stop, which returns the player to Idle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrisaVo.App;
using BrisaVo.App.Devices;
using BrisaVo.App.Logs;
using BrisaVo.App.Sessions;
using BrisaVo.Core;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using ZENREVEX.Application;
using ZENREVEX.Application.AppCore.Exceptions;
using ZENREVEX.Application.AppCore.Painters;
using ZENREVEX.Application.AppCore.Sessions;
using ZENREVEX.Application.AppCore.Tools;
using ZENREVEX.Application.State;

namespace ZENREVEX.Application.AppCore.SessionPlayers
{   
    public class SessionPlayer : ISessionPlayer, IDisposable
    {
        /// <summary>
        /// Reads the frame number stored on the session, so it needs a loaded session; while
        /// recording, the recorder keeps moving it to the newest frame.
        /// </summary>
        public int CurrentPosition => _session.CurrentFrameNo;


        PlayerStatus _status;
        private readonly object _statusLock = new object();
        public PlayerStatus Status => _status;

        IUiThread _uiThread;
        private IDispatcher _dispatcher;
        Thread _drawThread;

        ISession _session = null;
        private readonly ISessionRecorder _sessionRecorder;
        private readonly SessionPlayback _sessionPlayback;
        private readonly SessionFactory _sessionFactory;
        private readonly SessionStoreRebuilder _sessionStoreRebuilder;
        private readonly IErrorDialog _errorDialog;
        private readonly SessionMaskCopier _maskCopier;
        private readonly ILogger _logger;
        /// <summary>
        /// True while painters are disabled or being reassigned; the draw thread and ReDraw skip
        /// drawing while it is set.
        /// </summary>
        bool _disableDrawing = false;
        /// <summary>
        /// Guards DrawFrame against overlapping draws from the draw thread and UI commands;
        /// StartRecording waits for it to clear.
        /// </summary>
        bool _isDrawing = false;
        private List<IPlayerPerformer> _performersList = new List<IPlayerPerformer>();
        private readonly Action _unsubscribeCommands;

        public SessionPlayer(
            IUiThread uiThread, 
            AutoColorService autoColorService,
            IDispatcher dispatcher,
            ISessionRecorder sessionRecorder,
            SessionPlayback sessionPlayback,
            SessionFactory sessionFactory,
            SessionStoreRebuilder sessionStoreRebuilder,
            ICommandSubscriber commander,
            IErrorDialog errorDialog,
            SessionMaskCopier maskCopier,
            ILogger logger
        )
        {
            _uiThread = uiThread;
            _dispatcher = dispatcher;
            _sessionRecorder = sessionRecorder;
            _sessionPlayback = sessionPlayback;
            _sessionFactory = sessionFactory;
            _sessionStoreRebuilder = sessionStoreRebuilder;
            _errorDialog = errorDialog;
            _maskCopier = maskCopier;
            _logger = logger;
            autoColorService.Init(this);

            // Next and previous frame commands move the position only while idle, but they redraw
            // the current frame either way; Dispose unsubscribes them.
            _unsubscribeCommands = commander.SubscribeCommand(Command.DRAW_NEXT_FRAME, DrawNext);
            _unsubscribeCommands += commander.SubscribeCommand(Command.DRAW_PREV_FRAME, DrawPrevious);
        }

        public bool HasSession() => _session != null;

        public ISession GetSession() => _session;

        public void LoadSession(ISessionData data)
        {
            LoadSession(new Session(data)); 
        }

        public void LoadSession(ISession session)
        {
            // Loading a session with the current Id returns at once, leaving masks, formulas and
            // painters untouched.
            if (_session?.Id == session.Id) { return; }

            // The copier receives the outgoing session alongside the new one, so it must run
            // before _session is replaced.
            _maskCopier.Copy(_session, session);
            _session = session;
            // Rebuilding recalculates the new session's formulas and refreshes painters; then the
            // frame at the session's stored position is drawn.
            Rebuild(session.Device);
            ReassignPainters();
            DrawCurrentFrame();
        }

        public ISessionRecordingStarter PrepareToRecord(IMexDevice initDevice, string sessionName)
        {
            // Switching to Record first makes SetCurrentPosition ignore seeks, and painters learn
            // the new status before the session is swapped.
            ChangeStatus(PlayerStatus.Record);

            // The new session gets a clone of the device and inherits the previous session's
            // masks, or null when no session was loaded.
            ISession session = _sessionFactory.Create(initDevice.Clone(), initDevice.GetDeviceInfo(), sessionName, _session?.Masks);
            _maskCopier.Copy(_session, session);
            _session = session;
            // Recording begins only when the caller invokes StartRecording on the returned object.
            return new SessionRecordingStarter()
            {
                Session = session,
                StartRecording = () => StartRecording()
            };
        }

        public IPlayerPerformer RemovePainter(string name)
        {
            // Returns the removed painter after hiding it, or null when no painter has that name.
            IPlayerPerformer painter = GetPainter(name);
            if (painter != null)
            {
                _performersList.Remove( painter);
                painter.Hide();
            }
            return painter;
        }
        public IPlayerPerformer GetPainter(string name)
        {
            return _performersList.FirstOrDefault(x => x.Name == name);
        }
        public IList<IPlayerPerformer> GetPainters() { return _performersList.AsReadOnly(); }
        public void Refresh()
        {
            ReassignPainters();
            ReDraw();
        }


        public void AddPainter(IPlayerPerformer playerPerformer)
        {
            // A painter whose name is already used is ignored. Drawing is disabled before the list
            // changes, and ReassignPainters enables it again after every painter has been
            // assigned.
            if (GetPainter(playerPerformer.Name) != null) { return; }
            DisableDrawing();
            _performersList.Add(playerPerformer);
            ReassignPainters();
        }

        public void GoToLastFrame()
        {
            // Uses the unchecked setter, so it jumps even while recording or replaying; on a
            // 10-frame session it selects frame 9.
            setCurrentPosition(_session.Data.FramesCount - 1);
        }

        private void ReassignPainters()
        {
            // Drawing stays off while painters are assigned on the UI thread, because the draw
            // thread skips painting while _disableDrawing is set.
            DisableDrawing();
            _uiThread.Execute(AsignAllPainters);
            EnableDrawing();
        }

        private void AsignAllPainters()
        {
            // Without a session nothing is assigned; otherwise each painter receives this player
            // and the session's formula pack.
            if (_session == null) { return; }
            OnAllPerformers(x => x.Assign(this, _session.FormulaPack));
        }
      
        public void Replay(bool forward)
        {
            ChangeStatus(PlayerStatus.Replay);

            // The replay draw thread does not loop, so it redraws only when playback changes the
            // current frame; when playback ends, ProcessFinishedTask stops the player, and a
            // playback fault it rethrows is shown to the user.
            StartDrawThread(false);
            _sessionPlayback.Start(_session, forward)
                .ContinueWith(ProcessFinishedTask)
                .ContinueWith(x => _errorDialog.Error(x.Exception.GetBaseException()), TaskContinuationOptions.OnlyOnFaulted);
        }

        private void DisableDrawing()
        {
            _disableDrawing = true;
            OnAllPerformers(x =>
            {
                x.Disable();
            });
        }

        private void OnAllPerformers(Action<IPlayerPerformer> action)
        {
            for (int i = 0; i < _performersList.Count; i++)
            {
                var x = _performersList[i];
                if (x == null)
                {
                    // Iteration stops at the first null entry, so painters after it are not
                    // reached.
                    break;
                }

                action.Invoke(x);
            }
        }

        private void EnableDrawing()
        {

            // Painters are enabled before the flag clears, so the draw thread never sees drawing
            // allowed while painters are still disabled.
            OnAllPerformers(x => x.Enable());

            _disableDrawing = false;
        }

        private void DrawNext(IAct act)
        {
            // Example: at frame 0 a previous-frame command asks for -1, which clamps to 0, and
            // frame 0 is redrawn.
            SetCurrentPosition(CurrentPosition + 1);
            DrawCurrentFrame();
        }

        private void DrawPrevious(IAct act)
        {
            SetCurrentPosition(CurrentPosition - 1);
            DrawCurrentFrame();
        }

        private int DrawCurrentFrame()
        {
            // Returns the frame number it tried to draw even when DrawFrame skipped it; the draw
            // thread stores that number as its last drawn position.
            var frameNo = CurrentPosition;
            DrawFrame(frameNo);
            return frameNo;
        }

        private void DrawFrame(int frameNo)
        {
            // Nothing is drawn for an out-of-range frame or an empty session, or while another
            // draw is in progress.
            if (frameNo < 0 
                || frameNo >= _session.FramesCount 
                || _session.FramesCount == 0 
                || _isDrawing ) { return; }


            _isDrawing = true;
            Exception painterException = null;

            try
            {
                // The active painters are copied to a list before the UI call, so the UI thread
                // works on a fixed set.
                var painters = _performersList
                    .Where(x => x.IsActive)
                    .ToList();
                _uiThread.Execute(() =>
                {
                    painters.ForEach(x =>
                    {
                        try
                        {
                            x.Draw(frameNo);
                        }
                        catch (Exception e)
                        {
                            // The painter's exception is kept, and a StopException skips the
                            // remaining painters. The handler below then stops the player and
                            // shows the kept error unless it is a StopSessionException.
                            painterException = e;
                            throw new StopException();
                        }
                    });
                });
            }
            catch(StopException)
            {
                Stop();
                if (!(painterException is StopSessionException))
                {
                    _errorDialog.Error(painterException);
                }
            }
            catch(Exception e)
            {
                // Any other failure also stops recording or replay and is shown to the user.
                Stop();
                _errorDialog.Error(e);
            }
            _isDrawing = false;
        }


        private async Task StartRecording()
        {
            // Waits in 100 ms steps for a draw in progress to finish before painters are disabled
            // and reassigned.
            await WaitPrevSession();
            DisableDrawing();

            // Listeners receive RECORDING_STARTED while drawing is disabled; ReassignPainters then
            // re-enables it.
            _dispatcher.Dispatch(Act.RECORDING_STARTED);

            ReassignPainters();
            
            // Only when the device's record type is Frame does the draw thread loop, redrawing
            // every 50 ms even without a new frame.
            StartDrawThread(_session.Device.SettingsPack.PlayerSettings.RecordType == RecordType.Frame);
            
            // The continuation stops the player. If recording faulted, the rethrown exception
            // faults the awaited continuation and reaches this method's caller.
            await _sessionRecorder.Start(_session)
                .ContinueWith(ProcessFinishedTask);
        }

        private async Task WaitPrevSession()
        {
            while (_isDrawing)
            {
                await Task.Delay(100);
            }
        }

        private void ProcessFinishedTask(Task task)
        {
            Stop();
            // Stop runs first, so even a failed run leaves the player idle before the task's
            // AggregateException is thrown.
            if (task.IsFaulted && task.Exception != null) { throw task.Exception; }
        }

        public void Stop()
        {
            // Both the recorder and playback are stopped, whichever is running. PLAYER_STOPPED is
            // dispatched only when leaving a non-idle status, so repeated Stop calls dispatch it
            // once.
            _sessionRecorder.Stop();
            _sessionPlayback.Stop();
            if (ChangeStatus(PlayerStatus.Idle))
            {
                _dispatcher.Dispatch(Act.PLAYER_STOPPED);
            }
        }

        public void SetCurrentPosition(int newPosition)
        {
            // Seeks are ignored unless idle; GoToLastFrame uses the unchecked setter instead.
            if (Status != PlayerStatus.Idle) { return; }
            setCurrentPosition(newPosition);
        }

        public void Rebuild(IMexDevice device)
        {
            // Needs a loaded session. The store is rebuilt for the device and formulas are
            // recalculated, then painters are reassigned and the current frame is redrawn if idle.
            _sessionStoreRebuilder.Rebuild(device, _session);
            _session.FormulaPack.ReCalc();
            Refresh();
        }

        public void Rebuild()
        {
            Rebuild(_session.Device);
        }

        private void StartDrawThread(bool loop)
        {
            // Only one draw thread runs at a time; it clears _drawThread itself when it exits
            // after the status returns to Idle.
            if (_drawThread != null) { return; }

            _drawThread = new Thread(new ParameterizedThreadStart(DrawInThread))
            {
                IsBackground = true
            };
            _drawThread.Start(loop);
        }

        private void DrawInThread(object args)
        {
            // -1 matches no frame, so the first pass always draws.
            int previousPosition = -1;
            bool loop = (bool)args;
            while (Status != PlayerStatus.Idle)
            {
                // Example: without loop, a position held at 5 is drawn once; with loop it is
                // redrawn on every 50 ms pass.
                if (!_disableDrawing && (CurrentPosition != previousPosition || loop))
                {
                    previousPosition = DrawCurrentFrame();
                }
                Thread.Sleep(50);
            }
            _drawThread = null;
        }

        private void setCurrentPosition(int newPosition)
        {
            if (_session == null) { return; }

            // Clamps into the frame range: with 10 frames, 12 becomes 9 and -3 becomes 0. With no
            // frames, a non-negative request stores -1 and a negative one is stored unchanged.
            int length = _session.FramesCount;
            if (newPosition >= length)
            {
                _session.CurrentFrameNo = length - 1;
            }
            else if (newPosition < 0 && length > 0)
            {
                _session.CurrentFrameNo = 0;
            }
            else
            {
                _session.CurrentFrameNo = newPosition;
            }
        }

        public void Dispose()
        {
            // Stop returns the player to Idle first, so the draw thread leaves its loop and the
            // completion callbacks find nothing left to stop; the recorder's Dispose also stops its
            // device.
            Stop();
            _unsubscribeCommands();
            _sessionPlayback?.Dispose();
            _sessionRecorder?.Dispose();
            _session = null;

            _performersList.ForEach(x => x.Dispose());
            _performersList = null;
        }

        public void ReDraw()
        {
            // During recording or replay the draw thread paints, so only an idle player with
            // drawing enabled draws here.
            if (Status == PlayerStatus.Idle && !_disableDrawing)
            {
                DrawCurrentFrame();
            }
        }

        private bool ChangeStatus(PlayerStatus status)
        {
            // Repeating the current status does nothing; otherwise painters are told of the change
            // on the UI thread. The lock lets one of two concurrent callers make the change.
            lock (_statusLock)
            {
                if (_status == status) { return false; }
                _status = status;
            }
            _uiThread.Execute(() => 
            {
                _performersList.ForEach(x => x.ChangeStatus(status));
            });
            return true;
        }
    }

}

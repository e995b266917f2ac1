/*
 * Replays a session on a long-running background task by moving its CurrentFrameNo forward or
 * backward, pacing each step by the frames' timestamps. Start picks the direction, wraps the
 * cursor when it is already at the end it moves toward, and launches the loop. Stop, or the loop
 * reaching its end, returns Status to Idle. The direction is stored in the device's player
 * settings object, which Start changes to match its argument.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using ZENREVEX.Application.AppCore.Exceptions;
using ZENREVEX.Application.AppCore.Extensions;
using ZENREVEX.Application.AppCore.Sessions;
using BrisaVo.SDK.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.App.Settings;

namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    public class SessionPlayback
    {  
        private CancellationTokenSource _cancelationSource;
        private Task _task;
        private ISession _session;
        private SessionPlayerSettings _settings;

        public PlayerStatus Status { get; private set; }

        public SessionPlayback()
        {
            _task = Task.FromResult(0);
        }

        public Task Start(ISession session, bool forward)
        {
            _session = session;
            // An empty session returns a completed task and leaves Status unchanged.
            if (session.FramesCount == 0)
            {
                return Task.FromResult(0);
            }

            Status = PlayerStatus.Replay;
            _settings = session.Device.GetPlayerSettings();
            if (_settings.ReplayForward != forward)
            {
                _settings.ReplayForward = !_settings.ReplayForward;
            }
            // Playing forward from the last frame restarts at the first, and playing backward from
            // the first restarts at the last.
            if (_settings.ReplayForward && isLast())
            {
                _session.CurrentFrameNo = 0;
            }
            else if (!_settings.ReplayForward && isFirst())
            {
                _session.CurrentFrameNo = _session.FramesCount - 1;
            }
            // The lambda reads the _cancelationSource field only when it runs, so it sees the
            // source created just below.
            Action action = () =>
            {
                playdInThread(_cancelationSource.Token);
            };
            _cancelationSource = new CancellationTokenSource();
            _task = Task.Factory.StartNew(action, _cancelationSource.Token, TaskCreationOptions.LongRunning, TaskScheduler.Default);
            return _task;
        }

        private bool isLast()
        {
            return _session.CurrentFrameNo == _session.FramesCount - 1;
        }

        private bool isFirst()
        {
            return _session.CurrentFrameNo == 0;
        }
         
        private void playdInThread(CancellationToken cancellationToken)
        {
            try
            { 
                // Each step sleeps for the current frame's time distance from the frame where
                // replay began, minus the time elapsed since this moment.
                var localTime = DateTime.Now;
                var startOffset = getExpectedPauseDuration();
                while (Status == PlayerStatus.Replay && !cancellationToken.IsCancellationRequested)
                { 
                    var sleep = getReplayPauseDuration(localTime, startOffset);
                    if (sleep > 0)
                    { 
                        Thread.Sleep(sleep);
                    }

                    if (_settings.ReplayForward)
                    {
                        if (isLast())
                        {
                            // Reaching the last frame (or the first, when going backward) ends the
                            // loop, and the finally block sets Status to Idle.
                            break;
                        }
                        ++_session.CurrentFrameNo;
                    }
                    else
                    {
                        if (isFirst())
                        {
                            break;
                        }
                        --_session.CurrentFrameNo;
                    }
                }
            }
            catch (StopSessionException)
            {
            }
            finally
            {
                Status = PlayerStatus.Idle;
            }
        }
        
        public void Stop()
        {
            // Status is cleared first so the loop condition fails even between cancellation
            // checks.
            Status = PlayerStatus.Idle;
            _cancelationSource?.Cancel();
            _task.Kill();
        }

        private int getReplayPauseDuration(DateTime startTime, TimeSpan startOffset)
        {
            var elepsed = DateTime.Now - startTime;
            // The difference is returned in total milliseconds; zero or negative values skip the
            // sleep.
            return (int)(getExpectedPauseDuration() - startOffset - elepsed).TotalMilliseconds;
        }

        private TimeSpan getExpectedPauseDuration()
        {
            var data = _session.Data;
            var startTime = data.GetFrameInfo(_session.CurrentFrameNo).TimeStamp;
            // Forward replay uses the current frame's offset from the session start; backward
            // replay uses its distance to the session end, which is 0 at the last frame.
            return _settings.ReplayForward ? startTime - data.GetStartTime() : data.GetEndTime() - startTime;
        }

        ~SessionPlayback()
        {
            Dispose(false);
        }
        
        public void Dispose()
        {
            // Stop runs only here; the finaliser goes straight to Dispose(false).
            Stop();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            return;
        }
    }
}

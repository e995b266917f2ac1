/*
 * Records frames from a device on a long-running background task until stopped or cancelled. Start
 * connects and starts the device when needed, then polls it in a loop. Each pass appends new
 * frames to the session, moves the session's current frame to the newest one and runs a frame
 * reducer built for that session. Stop, the end of the loop and Dispose all set Status to Idle and
 * stop and disconnect the device.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BrisaVo.App.Devices;
using BrisaVo.App.Extensions;
using BrisaVo.App.Logs;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using ZENREVEX.Application.AppCore.Exceptions;
using ZENREVEX.Application.AppCore.Extensions;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    class SessionRecorder : ISessionRecorder, IDisposable
    {
        public PlayerStatus Status { get; private set; }

        private readonly FrameReducerFactory _frameReducerFactory;
        private readonly ILogger _logger;
        private CancellationTokenSource _cancelationSource;
        private Task _task;
        private IMexDevice _device;
        private ISession _session;

        public SessionRecorder(FrameReducerFactory frameReducerFactory, ILogger logger)
        {
            _frameReducerFactory = frameReducerFactory;
            _logger = logger;
            // Starts as a completed task, so _task is never null when Stop runs before any
            // recording.
            _task = Task.FromResult(0);
        }

        public Task Start(ISession session)
        {
            _device = session.Device;

            _session = session;

            Status = PlayerStatus.Record;

            _cancelationSource = new CancellationTokenSource();

            // Because the token is passed to StartNew, a cancel before the task begins keeps it
            // from running; LongRunning requests a dedicated thread for the polling loop.
            _task = Task.Factory.StartNew(CreateRecordingScheduler(), _cancelationSource.Token,
                TaskCreationOptions.LongRunning, TaskScheduler.Default);

            Action CreateRecordingScheduler()
            {
                return () =>
                {
                    // The device is started and the reducer created on the recording thread
                    // itself, so their failures fault the returned task.
                    StartDevice(_device);
                    Action frameReducer = _frameReducerFactory.Create(session);
                    RecordInThread(_cancelationSource.Token, frameReducer);
                };
            }

            return _task;
        }

        private void RecordInThread(CancellationToken cancellationToken, Action frameReducer)
        {
            // Starting from a long-past time means the first pass never sleeps.
            DateTime deviceDelayedTime = new DateTime(2000, 1, 1);
            var timeFrame = new TimeSpan(0, 0, 0, 0, 10);
            
            try
            {
                // The loop ends when Stop sets Status to Idle or cancels the token.
                while (Status == PlayerStatus.Record && !cancellationToken.IsCancellationRequested)
                {
                    IDataFrame[] frames = _device.GetAll();

                    if (frames.IsNotEmpty())
                    {
                        _session.AcceptFrames(frames);
                        // Each non-empty batch moves the current frame to the newest one, which
                        // the player's draw thread then paints.
                        _session.CurrentFrameNo = _session.FramesCount - 1;
                        MemoryController.CheckMemoryLimit();
                    }
                    
                    // Throttles polling: if the previous pass ended under 10 ms ago, the loop
                    // sleeps 10 ms before the reducer runs.
                    if (DateTime.Now - deviceDelayedTime < timeFrame)
                    {
                        Thread.Sleep(10);
                    }

                    deviceDelayedTime = DateTime.Now;

                    frameReducer.Invoke();
                }

                // A device error recorded during the run is rethrown after the loop; exceptions
                // other than the two caught below fault the task.
                if (_device.LastError != null) { throw _device.LastError; }
            }
            catch (ImproperDeviceStateException ex)
            {
                // An improper device state is only logged, so the task completes normally.
                _logger.Error(ex);
            }
            catch (StopSessionException)
            {
                // no op
            }
            finally
            {
                // Whatever ends the loop, Status returns to Idle and the device is stopped and
                // disconnected.
                Status = PlayerStatus.Idle;
                StopDevice();
            }
        }

        public void Stop()
        {
            Status = PlayerStatus.Idle;

            _cancelationSource?.Cancel();
            _task.Kill();
            StopDevice();
        }

        private void StartDevice(IMexDevice device)
        {
            // A disconnected or faulted device is reconnected before starting; in other states it
            // starts directly.
            if (device.DeviceState == AcquisitionDeviceState.Disconnected 
                || device.DeviceState == AcquisitionDeviceState.Faulted)
            {
                device.Connect();
            }
            device.start();
        }

        private void StopDevice()
        {
            if (_device == null) { return; }

            _device.Stop();
            _device.Disconnect();
        }

        #region IDisposable Support

        ~SessionRecorder()
        {
            // Passing false means the finalizer does not dispose the device.
            Dispose( false);
        }

        public void Dispose()
        {
            // Recording and the device are stopped before the device is disposed, when it is
            // disposable.
            Stop();
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                (_device as IDisposable)?.Dispose();
            }
        }
        #endregion

    }

}

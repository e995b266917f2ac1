/*
 * Tests for the ISessionPlayer taken from Di, covering four things. It records from the simulated
 * mat, both stopped by hand and timed. It replays loaded sessions with their recorded timing,
 * forward and backward. It moves frame by frame on dispatched commands, and it fits the palette.
 * Each test gets a fresh instance whose constructor registers Di and plugs the mat in again,
 * because DeviceErrorEndsTheRecording unplugs it. Timing checks use ranges, since recording and
 * replay run in real time on other threads.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading.Tasks;
using BrisaVo.App.Extensions;
using BrisaVo.Core;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using Xunit;
using ZENREVEX.Application;
using ZENREVEX.Application.AppCore.SessionPlayers;
using ZENREVEX.Application.State;

namespace Backend.Tests.Core
{
    [Collection("Core")]
    public class PlayerTests
    {
        public PlayerTests()
        {
            CoreApp.Start();
            CoreApp.Plug(true);
        }

        [Fact]
        public async Task RecordsFromTheDeviceUntilStopped()
        {
            var player = Di.Get<ISessionPlayer>();
            // Listening starts before StartRecording so that RECORDING_STARTED is not missed.
            var heard = CoreApp.Listen(Act.RECORDING_STARTED, Act.PLAYER_STOPPED);
            var starter = player.PrepareToRecord(CoreApp.Device(), "walk");
            var recording = starter.StartRecording();
            // Waiting for five frames makes Stop arrive in the middle of a running recording, not
            // before the first frame.
            CoreApp.WaitFor(() => starter.Session.FramesCount >= 5);
            player.Stop();
            await recording;

            var session = starter.Session;
            Assert.Equal(PlayerStatus.Idle, player.Status);
            Assert.Equal(AcquisitionDeviceState.Disconnected, session.Device.DeviceState);
            Assert.Equal("walk", session.Name);
            // After stopping, the session points at its last recorded frame.
            Assert.Equal(session.FramesCount - 1, session.CurrentFrameNo);
            // A maximum above zero shows the frames carry data from the simulated mat, not empty
            // frames.
            Assert.True(session.GetFrame(session.FramesCount - 1).GetMax(null) > 0);
            // The list must hold exactly these two commands, in this order, each once.
            Assert.Equal(new[] { Act.RECORDING_STARTED, Act.PLAYER_STOPPED }, heard);
        }

        [Fact]
        public void TimedRecordStopsByItself()
        {
            var device = CoreApp.Device();
            device.SettingsPack.PlayerSettings.RecordType = RecordType.Timed;
            // With a 0.5 s period the recording task has to end without Stop. Wait(5000) returns
            // false if it does not, and the duration range leaves room for scheduling delay.
            device.SettingsPack.PlayerSettings.TimedPeriod = 0.5;
            var player = Di.Get<ISessionPlayer>();
            var starter = player.PrepareToRecord(device, "timed");

            Assert.True(starter.StartRecording().Wait(5000));
            Assert.Equal(PlayerStatus.Idle, player.Status);
            Assert.InRange(starter.Session.GetDurationInSec(), 0.5, 1.5);
        }

        [Fact]
        public async Task DeviceErrorEndsTheRecording()
        {
            var player = Di.Get<ISessionPlayer>();
            var heard = CoreApp.Listen(Act.PLAYER_STOPPED);
            var starter = player.PrepareToRecord(CoreApp.Device(), "unplugged");
            var recording = starter.StartRecording();
            CoreApp.WaitFor(() => starter.Session.FramesCount >= 2);
            // Removing the CORE_TEST entry takes the simulated mat away during the recording. The
            // test expects the device to record an IOException as LastError and the player to
            // stop.
            CoreApp.Plug(false);

            // Racing the recording against a 5 s delay turns a recording that never ends into a
            // failed assertion instead of a hung test.
            Assert.Same(recording, await Task.WhenAny(recording, Task.Delay(5000)));
            await recording;
            Assert.Equal(PlayerStatus.Idle, player.Status);
            Assert.IsType<IOException>(starter.Session.Device.LastError);
            Assert.Equal(new[] { Act.PLAYER_STOPPED }, heard);
        }

        [Fact]
        public void ReplayWaitsTheRecordedTimeFromTheFrameItStartsAt()
        {
            var session = CoreApp.Session(0, 1, 2.2);
            var player = Di.Get<ISessionPlayer>();
            player.LoadSession(session);
            // Replay starts at frame 1, at 1 s, and the next and last frame is at 2.2 s. So it
            // should take about 1.2 s before the player goes idle, which is why the range is 1.1
            // to 2.0 s.
            player.SetCurrentPosition(1);

            var watch = Stopwatch.StartNew();
            player.Replay(true);
            // Replay returns while still running, since the status is already Replay here.
            Assert.Equal(PlayerStatus.Replay, player.Status);
            CoreApp.WaitFor(() => player.Status == PlayerStatus.Idle);

            Assert.InRange(watch.Elapsed.TotalSeconds, 1.1, 2.0);
            Assert.Equal(2, session.CurrentFrameNo);
        }

        [Fact]
        public void ReplayBackwardFromTheFirstFrameStartsAtTheLast()
        {
            var session = CoreApp.Session(0, 0.2, 0.4);
            var player = Di.Get<ISessionPlayer>();
            player.LoadSession(session);

            var watch = Stopwatch.StartNew();
            // Backward from frame 0 starts at the last frame, at 0.4 s, and plays down to frame 0.
            // About 0.4 s of recorded time passes, and the direction is kept in the device's
            // player settings.
            player.Replay(false);
            CoreApp.WaitFor(() => player.Status == PlayerStatus.Idle);

            Assert.InRange(watch.Elapsed.TotalSeconds, 0.35, 1.2);
            Assert.Equal(0, session.CurrentFrameNo);
            Assert.False(session.Device.GetPlayerSettings().ReplayForward);
        }

        [Fact]
        public void DisposingDuringReplayStopsThePlayer()
        {
            var player = Di.Get<ISessionPlayer>();
            player.LoadSession(CoreApp.Session(0, 1, 2));
            player.Replay(true);
            player.Dispose();

            Assert.Equal(PlayerStatus.Idle, player.Status);
            // This dispatch comes after Dispose and must not throw; the test has no other check
            // that the player let go of the command.
            Di.Get<IDispatcher>().Dispatch(Command.DRAW_NEXT_FRAME);
        }

        [Fact]
        public void NextAndPreviousFrameCommandsStayInsideTheSession()
        {
            var session = CoreApp.Session(0, 0.1, 0.2);
            var player = Di.Get<ISessionPlayer>();
            player.LoadSession(session);
            var dispatcher = Di.Get<IDispatcher>();

            // The session has frames 0 to 2. Three "next" commands stop at 2 and three "previous"
            // commands stop at 0. The assertions follow Dispatch directly, so the command must be
            // handled before Dispatch returns.
            dispatcher.Dispatch(Command.DRAW_NEXT_FRAME);
            Assert.Equal(1, player.CurrentPosition);
            dispatcher.Dispatch(Command.DRAW_NEXT_FRAME);
            dispatcher.Dispatch(Command.DRAW_NEXT_FRAME);
            Assert.Equal(2, player.CurrentPosition);
            dispatcher.Dispatch(Command.DRAW_PREV_FRAME);
            dispatcher.Dispatch(Command.DRAW_PREV_FRAME);
            dispatcher.Dispatch(Command.DRAW_PREV_FRAME);
            Assert.Equal(0, player.CurrentPosition);
        }

        [Fact]
        public void AutoColorFitsThePaletteToTheFrameAndResetRestoresTheRange()
        {
            var session = CoreApp.Session(0);
            var player = Di.Get<ISessionPlayer>();
            player.LoadSession(session);
            var heard = CoreApp.Listen(Act.PALETTE_CHANGED);
            var palette = session.Device.GetActivePalette();

            // The frame's cells are 0 apart from 100 and 300, so fitting the palette gives a
            // minimum of 0 and a maximum of 300. Each of the two commands sends one
            // PALETTE_CHANGED.
            Di.Get<IDispatcher>().Dispatch(Command.AUTO_COLOR);
            Assert.Equal(300, palette.MaxValue);
            Assert.Equal(0, palette.MinValue);

            Di.Get<IDispatcher>().Dispatch(Command.AUTO_COLOR_RESET);
            Assert.Equal(session.Device.GetActiveRange().Upper, palette.MaxValue);
            Assert.Equal(2, heard.Count);
        }
    }
}

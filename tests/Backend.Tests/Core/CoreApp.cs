/*
 * Shared setup for the tests in the "Core" collection. It registers the program's DI module once
 * per process, puts in a UI thread that runs actions inline, and switches a simulated mat on or
 * off through an environment variable. It also builds devices, sessions and frames with fixed
 * values. All of this is process-wide state: the _registered flag, the Di container and the
 * environment variable. That is why the test classes share one collection and do not run in
 * parallel.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Threading;
using BrisaVo.App.Devices;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;
using Xunit;
using ZENREVEX.Application;
using ZENREVEX.Application.AppCore.Configs;
using ZENREVEX.Application.AppCore.SessionPlayers;
using ZENREVEX.Application.AppCore.Sessions;
using ZENREVEX.Application.State;

namespace Backend.Tests.Core
{
    /// <summary>
    /// xUnit runs the test classes of one collection one after another. PlayerTests and
    /// SessionFileTests both change Di and the simulated-sensor variable.
    /// </summary>
    [CollectionDefinition("Core")]
    public class CoreCollection
    {
    }

    /// <summary>
    /// The program's registrations, with a UI thread that runs each call at once, and a simulated
    /// mat on port CORE_TEST.
    /// </summary>
    public static class CoreApp
    {
        public const string Port = "CORE_TEST";
        public static readonly Size FrameSize = new Size(4, 4);
        /// <summary>
        /// The lock and flag make DiModule.Register run only once, however many test constructors
        /// call Start.
        /// </summary>
        private static readonly object _lock = new object();
        private static bool _registered;

        private class UiThread : IUiThread
        {
            /// <summary>
            /// Runs the action on the caller's thread before returning, so work handed to the UI
            /// thread is done by the time the test's call returns.
            /// </summary>
            public void Execute(Action action) => action();
        }

        public static void Start()
        {
            lock (_lock)
            {
                if (!_registered)
                {
                    DiModule.Register();
                    _registered = true;
                }
                // Set on every call, outside the flag, so each test puts its inline UiThread back
                // over whatever IUiThread was set before.
                Di.Set<IUiThread>(new UiThread());
            }
        }

        public static void Plug(bool on)
        {
            // The variable is a semicolon-separated list of port=serial entries. Empty entries and
            // any CORE_TEST entry are dropped and the others kept. On adds CORE_TEST=0123 back.
            // For example, "A=1;CORE_TEST=0123" gives "A=1" when off, and the same string with no
            // duplicate when on. An empty result deletes the variable.
            var others = (Environment.GetEnvironmentVariable(SimulatedSensor.Setting) ?? "").Split(';')
                .Where(x => x.Length > 0 && !x.StartsWith(Port + "="));
            Environment.SetEnvironmentVariable(SimulatedSensor.Setting,
                string.Join(";", on ? others.Concat(new[] { Port + "=0123" }) : others));
        }

        public static BrisaVoReader Device()
        {
            // The serial 0123 and the port match the entry Plug(true) writes.
            return new BrisaVoReader(new MexSettings("0123", FrameSize, 20) { Port = Port });
        }

        /// <summary>
        /// Frames at the given seconds, each with 100 at (1,1) and 300 at (3,1).
        /// </summary>
        public static ISession Session(params double[] seconds)
        {
            // Every call builds a new device, so sessions do not share settings or palettes.
            var data = new SessionData(FrameSize, "s", BrisaVoDataUnits.Original) { Device = Device() };
            foreach (var frame in Frames(seconds))
            {
                data.AddFrame(frame);
            }
            return new Session(data);
        }

        public static IEnumerable<Frame> Frames(params double[] seconds)
        {
            // A fixed start time makes frame time stamps, and the start line of the CSV export,
            // the same on every run.
            var start = new DateTime(2026, 1, 1, 10, 0, 0);
            foreach (var second in seconds)
            {
                var frame = new Frame(FrameSize, start.AddSeconds(second), 0);
                frame.Set(1, 1, 100);
                frame.Set(3, 1, 300);
                yield return frame;
            }
        }

        /// <summary>
        /// The condition is checked before the clock, so a condition that is already true returns
        /// at once. Otherwise it polls every 10 ms and fails the test after 10 s.
        /// </summary>
        public static void WaitFor(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.ElapsedMilliseconds < 10000, "timed out");
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Subscribe before starting the action you want to observe, or early commands are missed.
        /// The lock guards the list in case handlers run on another thread than the test.
        /// </summary>
        public static List<string> Listen(params string[] codes)
        {
            var heard = new List<string>();
            foreach (var code in codes)
            {
                Di.Get<ICommandSubscriber>().SubscribeCommand(code, x => { lock (heard) heard.Add(x.Code); });
            }
            return heard;
        }
    }
}

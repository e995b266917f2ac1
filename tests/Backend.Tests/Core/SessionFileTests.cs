/*
 * Tests of the session side of the program, run with CoreApp's Di setup. They cover the formulas
 * worked out per frame, saving and loading .mxs files and .spd packs, and the error for a file it
 * cannot read. They also cover CSV export under a culture with a decimal comma, saving and
 * reloading the settings storage, finding a frame by time, and copying part of a session. Each
 * instance makes its own temp folder and deletes it in Dispose. The class is in the "Core"
 * collection because it shares Di with PlayerTests.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.App.Sessions;
using BrisaVo.App.Settings;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;
using Xunit;
using ZENREVEX.Application;
using ZENREVEX.Application.AppCore.Configs;
using ZENREVEX.Application.AppCore.Files;
using ZENREVEX.Application.AppCore.Serialization;
using ZENREVEX.Application.AppCore.Sessions;

namespace Backend.Tests.Core
{
    [Collection("Core")]
    public class SessionFileTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "core-" + Guid.NewGuid().ToString("N"));

        public SessionFileTests()
        {
            CoreApp.Start();
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            Directory.Delete(_folder, true);
        }

        [Fact]
        public void FormulasOfARecordedFrame()
        {
            var device = CoreApp.Device();
            ((BrisaVo.App.Devices.MexSettings)device.Settings).SenselArea = 0.5;
            var session = Di.Get<SessionFactory>().Create(device, device.GetDeviceInfo(), "formulas");
            session.Masks[0].Active = true;
            // Mask 0 is switched on, and a second mask holding only the sensel at (3,1) is added,
            // so Slices[1] describes that one cell. ReCalc runs after the masks change and before
            // frames arrive.
            session.Masks.Add(DrawnMask.CreateSenselMask(CoreApp.FrameSize, new Point(3, 1)));
            session.FormulaPack.ReCalc();

            session.AcceptFrames(CoreApp.Frames(0, 0.25));
            // The second frame is at 0.25 s. Its centre of pressure is weighted by pressure: x =
            // (100·1 + 300·3) / 400 = 2.5, and y = 1 because both cells are in row 1.
            var formulas = session.FormulaPack.Get(1);

            Assert.Equal(0.25, formulas.SessionTime, 3);
            Assert.Equal(2.5, formulas.Cog.X, 3);
            Assert.Equal(1, formulas.Cog.Y, 3);
            Assert.Equal(400, formulas.Slices[0].TotalPressures);
            Assert.Equal(2, formulas.Slices[0].NonZeroCount);
            Assert.Equal(300, formulas.Slices[0].Max);
            Assert.Equal(200, formulas.Slices[0].Weight);
            Assert.Equal(100, formulas.Slices[0].DispersionIndex);
            Assert.Equal(75, formulas.Slices[1].DispersionIndex);
        }

        [Fact]
        public void FormulasOfASessionWithoutMasks()
        {
            var device = CoreApp.Device();
            var session = Di.Get<SessionFactory>().Create(device, device.GetDeviceInfo(), "no masks");
            // Clearing every mask, including the default one, checks that formulas are still
            // worked out, at least the session time, when there are no masks.
            session.Masks.Masks.Clear();
            session.FormulaPack.ReCalc();

            session.AcceptFrames(CoreApp.Frames(0, 0.25));

            Assert.Equal(0.25, session.FormulaPack.Get(1).SessionTime, 3);
        }

        [Fact]
        public void SavesAnMxsAndLoadsItBack()
        {
            var session = CoreApp.Session(0, 0.5, 1);
            var path = Path.Combine(_folder, "walk.mxs");
            var file = Di.Get<SessionFile>();
            file.Save(path, session);

            var loaded = file.Load(path);
            // CoreApp names the session "s", so the loaded name "walk" comes from the file name.
            // The duration of 1 s is the time from the first to the last frame.
            Assert.Equal("walk", loaded.Name);
            Assert.Equal(3, loaded.FramesCount);
            Assert.Equal(session.GetFrame(2).TimeStamp, loaded.GetFrame(2).TimeStamp);
            Assert.Equal(session.GetFrame(2).GetArray(), loaded.GetFrame(2).GetArray());
            Assert.Equal(1, loaded.GetDurationInSec(), 3);
            Assert.Equal("0123", loaded.Device.GetSerialNumber());
        }

        [Fact]
        public void LoadsEverySessionOfAnSpdPack()
        {
            var path = Path.Combine(_folder, "pack.spd");
            using (var stream = File.Create(path))
            {
                foreach (var session in new[] { CoreApp.Session(0), CoreApp.Session(0, 1) })
                {
                    // The pack is a sequence of entries, each a marker byte followed by the
                    // serializer's output for one session's raw data.
                    stream.WriteByte(1);
                    SdkServiceLocator.Serializer().Serialize(stream, session.DataRaw);
                }
            }

            var loaded = new List<ISession>();
            // The loader calls back once for each session in the pack. Any error is thrown again
            // so that the test fails on it.
            Di.Get<SessionFile>().Load(new[] { path }, loaded.Add, e => throw e);
            Assert.Equal(new[] { 1, 2 }, loaded.Select(x => x.FramesCount));
            // Both sessions take the pack's file name, and calibration is switched on for data
            // loaded this way.
            Assert.All(loaded, x => Assert.Equal("pack", x.Name));
            Assert.All(loaded, x => Assert.True(x.Device.Settings.UseSensorCalibration));
        }

        [Fact]
        public void LoadingAnUnknownFileReportsTheError()
        {
            var path = Path.Combine(_folder, "notes.txt");
            File.WriteAllText(path, "x");
            Exception error = null;

            // An unknown extension comes back through the error callback as a WarningException,
            // not as a thrown exception.
            Di.Get<SessionFile>().Load(path, x => { }, e => error = e);
            Assert.IsType<System.ComponentModel.WarningException>(error);
        }

        [Fact]
        public void ExportsASessionAsCsv()
        {
            var path = Path.Combine(_folder, "walk.csv");
            var culture = CultureInfo.CurrentCulture;
            // de-DE writes decimals with a comma. The expected "1500.00" and comma-separated
            // fields show that the export does not follow the current culture. The finally block
            // restores the culture for the other tests.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                Di.Get<SessionCsvSerializer>().SerializeAndSave(path, CoreApp.Session(0, 1.5));
            }
            finally
            {
                CultureInfo.CurrentCulture = culture;
            }

            var lines = File.ReadAllLines(path);
            // There are five lines: the start time, the header, a blank line and one row for each
            // of the two frames. Row 4 is frame 1 at 1.5 s, given as 1500.00 ms. The frame's 16
            // cells follow, with 100 and 300 as the 6th and 8th.
            Assert.Equal(5, lines.Length);
            Assert.Equal("Start time: 01/01/2026 10:00:00.000", lines[0]);
            Assert.StartsWith("Frame #,Rel. time (ms),[1:1],[2:1]", lines[1]);
            Assert.Equal("", lines[2]);
            Assert.Equal("1,1500.00,0,0,0,0,0,100,0,300,0,0,0,0,0,0,0,0", lines[4]);
        }

        [Fact]
        public void SettingsAreSavedAndReadBack()
        {
            // The object is thrown away. The later read through a new MexChartConfig shows that
            // setting ChartType writes it into the key-value storage.
            new MexChartConfig { ChartType = (ChartTypes)2 };
            var storage = Di.Get<IKeyValueStorage>();
            storage.Set("WINDOW", new Point(800, 600));
            storage.Set("NOTE", new string('x', 500));
            storage.Save();
            storage.Set("NOTE", "short");
            // Saving the short note after the 500-character one must not leave bytes from the
            // longer save behind. The file has to match a fresh serialization byte for byte.
            storage.Save();

            var saved = new MemoryStream();
            SdkServiceLocator.Serializer().Serialize(saved, storage);
            Assert.Equal(saved.ToArray(), File.ReadAllBytes(Path.Combine(MexConfig.Folder.App, "devmex_settings.mx")));
            // A storage made by KeyValueStorage.Create replaces the one in Di. The assertions
            // after it only hold if it reads back the file saved above.
            Di.Set<IKeyValueStorage>(KeyValueStorage.Create());
            Assert.Equal((ChartTypes)2, new MexChartConfig().ChartType);
            Assert.Equal(new Point(800, 600), Di.Get<IKeyValueStorage>().Get("WINDOW", Point.Empty));
            Assert.Equal("short", Di.Get<IKeyValueStorage>().Get("NOTE"));
        }

        [Theory]
        [InlineData(2, 2)]
        [InlineData(2.5, 2)]
        public void FindsTheLastFrameAtOrBeforeATime(double seconds, int frameNo)
        {
            // Frames are at 0, 1, 2 and 3 s. Both 2 s and 2.5 s give frame 2, the last one at or
            // before the time.
            Assert.Equal(frameNo, CoreApp.Session(0, 1, 2, 3).FindFrameNoByTime(seconds));
        }

        [Fact]
        public void CopiesASessionWithoutRawData()
        {
            var data = new SessionData(CoreApp.FrameSize, "s", BrisaVoDataUnits.Base) { Device = CoreApp.Device() };
            foreach (var frame in CoreApp.Frames(0, 1, 2))
            {
                data.AddFrame(frame);
            }

            // Range(1, 2) yields two frames, so both ends are counted. The copy keeps no raw data.
            var copy = new Session(data).Copy(new Range(1, 2));
            Assert.Equal(2, copy.FramesCount);
            Assert.Null(copy.DataRaw);
        }
    }
}

using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BrisaVo.App.Tools;
using BrisaVo.App.Tools.Logs;
using Xunit;
using ZENREVEX.Application.Comm;
using ZENREVEX.Application.Comm.Tools;
using ZENREVEX.Server.Entities.Fixes;
using ZENREVEX.Server.Entities.Permission;
using ZENREVEX.Server.Entities.Registration;
using ZenrevexServer;

namespace Backend.Tests.Comm
{
    // Registration and fix transmission through the program's own ServerCommunicator and
    // FixSessionTransmitter, against the utility server stand-in on 127.0.0.1.
    public class ServerCommTests : IDisposable
    {
        private const string SERIAL = "SN100";
        /// <summary>
        /// UtilityServer.FindMxd compares the part of a file name before the first underscore with
        /// the serial, so SN100_20240105.mxd answers for SN100. No file answers for SN404, which
        /// ServerRefusal_MapsToItsError relies on.
        /// </summary>
        private const string MXD_NAME = SERIAL + "_20240105.mxd";

        private readonly string _folder = Path.Combine(Path.GetTempPath(), "comm-" + Guid.NewGuid().ToString("N"));
        private readonly string _workDir;
        /// <summary>
        /// Arbitrary bytes, compared byte for byte with what the client receives, so the file data
        /// must pass through the JSON result unchanged.
        /// </summary>
        private readonly byte[] _mxd = { 77, 88, 68, 13, 10, 0, 255 };
        private readonly UtilityServer _server;
        private readonly ServerCommunicator _communicator;
        private readonly FixSessionTransmitter _transmitter;

        public ServerCommTests()
        {
            _workDir = Path.Combine(_folder, "Temp");
            Directory.CreateDirectory(_workDir);
            File.WriteAllBytes(Path.Combine(_folder, MXD_NAME), _mxd);

            // Binding to port 0 lets the OS pick a free port. The listener is stopped at once, so
            // the port is only free until something else takes it.
            var port = new TcpListener(IPAddress.Loopback, 0);
            port.Start();
            CommConfig.ServerAddress = $"http://127.0.0.1:{((IPEndPoint)port.LocalEndpoint).Port}/";
            port.Stop();

            // The temp folder becomes the server's MxdFolder, so Register and DownloadMxd read
            // MXD_NAME from it.
            _server = new UtilityServer(CommConfig.ServerAddress, _folder);
            _server.Start();
            _communicator = new ServerCommunicator(new AppHttpTool(new HttpTool(new DummyLogger())));
            _transmitter = new FixSessionTransmitter(_communicator, new DummyLogger());
        }

        public void Dispose()
        {
            // Closing the listener makes GetContextAsync throw, which ends the server's Listen
            // loop. The folder, including the work directory, is then deleted recursively.
            _server.Stop();
            Directory.Delete(_folder, true);
        }

        [Fact]
        public async Task Register_AnswersWithTheMxdOfTheSerial()
        {
            var result = await _communicator.Register(new RegisterArgs { SerialNumber = SERIAL, Company = "Clinic" });

            Assert.True(result.Ok);
            Assert.Equal(MXD_NAME, result.MxdFileName);
            Assert.Equal(_mxd, result.MxdFileData);
            Assert.Equal("Clinic", _server.Registrations[SERIAL].Company);
        }

        [Fact]
        public async Task RegisteredSerial_HasPermission()
        {
            await _communicator.Register(new RegisterArgs { SerialNumber = SERIAL });

            var permission = await _communicator.CheckPermission(new CheckPermissionArgs { SerialNumber = SERIAL });

            // The server sets UserMessage to null only when the serial is in Registrations, so
            // this checks that the earlier Register call counted.
            Assert.Null(permission.UserMessage);
        }

        [Fact]
        public async Task Transmit_UploadsTheSessionZipAndReturnsTheMxd()
        {
            // The upload goes through MultipartForm, which reads the body as Latin-1 and trims
            // each part at the next boundary. Comparing the stored file with these bytes shows
            // that the content survives that round trip.
            var zip = WriteZip(new byte[] { 80, 75, 3, 4, 13, 10, 45, 45, 0, 255 });

            // FixDelay is left at zero, so the status call reports the result ready as soon as
            // FinishUpload has stamped FinishedAt.
            var result = await Transmit(SERIAL);

            Assert.Equal(MXD_NAME, result.File.FileName);
            Assert.Equal(_mxd, result.File.FileData);
            var request = _server.FixRequests.Values.Single();
            Assert.Equal(zip, request.File);
            Assert.Equal(150, request.Args.UserWeightInLb);
        }

        [Fact]
        public async Task Cancel_StopsTheTransmissionAndCancelsTheFixRequest()
        {
            // With a five-minute delay IsFixResultReady stays false, so the transmitter is still
            // waiting when Cancel runs. SpinUntil first waits up to 10 s until FinishedAt is set,
            // which means the upload is done.
            _server.FixDelay = TimeSpan.FromMinutes(5);
            WriteZip(new byte[] { 1 });
            var transmission = Transmit(SERIAL);
            Assert.True(SpinWait.SpinUntil(() => _server.FixRequests.Values.Any(x => x.FinishedAt != null), 10000));

            await _transmitter.Cancel();

            Assert.Null(await transmission);
            Assert.True(_server.FixRequests.Values.Single().Cancelled);
        }

        [Fact]
        public async Task ServerRefusal_MapsToItsError()
        {
            WriteZip(new byte[1]);

            // The server creates the request and takes the upload without checking the serial.
            // DownloadMxd then finds no .mxd for SN404 and answers without Ok, and the transmitter
            // is expected to raise FixTransmission.
            var e = await Assert.ThrowsAsync<SessionTransmissionException>(() => Transmit("SN404"));

            Assert.Equal(SessionTransmissionError.FixTransmission, e.Error);
        }

        private byte[] WriteZip(byte[] data)
        {
            File.WriteAllBytes(Path.Combine(_workDir, "session.zip"), data);
            return data;
        }

        private Task<FixTransmissionResult> Transmit(string serial)
        {
            // The server's DownloadMxd looks up the file by args.SerialNumber, so the serial is
            // passed in the arguments as well as to Transmit.
            return _transmitter.Transmit(serial, _workDir, new CreateFixRequestArgs
            {
                SerialNumber = serial, UserWeightInLb = 150, DeviceUsageInHours = 2, Notes = "heel"
            });
        }
    }
}

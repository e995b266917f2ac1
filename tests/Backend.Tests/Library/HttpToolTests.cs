/*
 * Tests HttpTool against an HttpListener running in-process on a free loopback port. The Serve
 * loop records each request's method, path and body in _request. It replies with _status and with
 * _reply, or echoes the request body when _reply is null. Tests set _status and _reply before a
 * call and read _request after awaiting it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BrisaVo.App.Tools;
using BrisaVo.App.Tools.Logs;
using Xunit;

namespace Backend.Tests.Library
{
    public class HttpToolTests : IDisposable
    {
        /// <summary>
        /// JSON payload with one property, used both as request body and as parsed reply.
        /// </summary>
        public class Echo
        {
            public string Name { get; set; }
        }

        private readonly HttpListener _listener = new HttpListener();
        private readonly string _url;
        /// <summary>
        /// Every reply uses this status; the theory sets it to a non-200 value.
        /// </summary>
        private int _status = 200;
        /// <summary>
        /// When null, the server echoes the request body instead.
        /// </summary>
        private string _reply;
        /// <summary>
        /// Holds "METHOD /path", a newline, then the body of the last request.
        /// </summary>
        private string _request;

        public HttpToolTests()
        {
            // Binding to port 0 makes the OS pick a free port; the port number is read, then the
            // probe is stopped so HttpListener can use it.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _url = $"http://127.0.0.1:{port}/";
            _listener.Prefixes.Add(_url);
            _listener.Start();
            // Serve runs on the thread pool and is not awaited; it keeps answering until Dispose
            // closes the listener.
            Task.Run(Serve);
        }

        private async Task Serve()
        {
            while (_listener.IsListening)
            {
                var context = await _listener.GetContextAsync();
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    _request = context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + "\n" + reader.ReadToEnd();
                }
                context.Response.StatusCode = _status;
                // Skipping past the first newline drops the method line, so the echo is only the
                // body.
                var body = Encoding.UTF8.GetBytes(_reply ?? _request.Substring(_request.IndexOf('\n') + 1));
                context.Response.OutputStream.Write(body, 0, body.Length);
                // Closing the response ends it, which lets the client's awaited call complete.
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            _listener.Close();
        }

        [Fact]
        public async Task JsonPostAndGet()
        {
            var tool = new HttpTool(new DummyLogger());

            // Post sends Echo as JSON; the server echoes it back and HttpTool parses it as Echo.
            var echoed = await tool.Post<Echo>(_url + "register", new Echo { Name = "mat" });
            Assert.Equal("mat", echoed.Name);
            Assert.StartsWith("POST /register", _request);

            _reply = "plain text";
            // A plain, unquoted body comes back unchanged when the result type is string.
            Assert.Equal("plain text", await tool.Get<string>(_url + "status"));
            Assert.StartsWith("GET /status", _request);
        }

        [Fact]
        public async Task UploadsSendTheFileAndArgumentsAsParts()
        {
            var tool = new HttpTool(new DummyLogger());
            var file = Path.GetTempFileName();
            File.WriteAllText(file, "session-bytes");
            var args = new Dictionary<string, string> { { "serial", "0123" } };
            // A fixed JSON reply, because a multipart body cannot be echoed back as an Echo.
            _reply = "{\"Name\":\"ok\"}";

            var fromPath = await tool.Upload<Echo>(_url + "upload", file, args);
            // Saved now, because the second upload overwrites _request.
            var pathRequest = _request;
            var fromBytes = await tool.Upload<Echo>(_url + "upload", Encoding.UTF8.GetBytes("zip-bytes"), "s.zip", args);
            File.Delete(file);

            Assert.Equal("ok", fromPath.Name);
            Assert.Equal("ok", fromBytes.Name);
            // The path overload sends the file's own name as the part's file name, followed by its
            // contents.
            Assert.Contains("filename=" + Path.GetFileName(file), pathRequest);
            Assert.Contains("session-bytes", pathRequest);
            // Each argument is sent as its own part, named by its key.
            Assert.Contains("name=serial", _request);
            Assert.Contains("0123", _request);
            Assert.Contains("zip-bytes", _request);
        }

        /// <summary>
        /// Only 200 counts as success: 401 gives UNAUTHORIZED_ACCESS logged as a warning, while 400
        /// and even 201 give UNEXPECTED_RESULT logged as an error.
        /// </summary>
        [Theory]
        [InlineData(401, "UNAUTHORIZED_ACCESS", LogSeverity.Warning)]
        [InlineData(400, "UNEXPECTED_RESULT", LogSeverity.Error)]
        [InlineData(201, "UNEXPECTED_RESULT", LogSeverity.Error)]
        public async Task OtherStatusesEndInAnHttpAppException(int status, string code, LogSeverity logged)
        {
            var log = new ListAppender();
            var logger = new Logger();
            logger.AddAppender(log);
            _status = status;
            _reply = "refused";

            var e = await Assert.ThrowsAsync<HttpAppException>(() => new HttpTool(logger).Post<Echo>(_url + "fix", new Echo()));

            Assert.Equal(code, e.Code);
            Assert.Equal(logged, log.Records[0].Severity);
            // Only the 400 case includes the response body "refused" in the logged message.
            Assert.Equal(status == 400, log.Records[0].Message.Contains("refused"));
        }

        [Fact]
        public async Task ABodyThatIsNotJsonIsAnUnexpectedResult()
        {
            _reply = "<html>";
            // A body that cannot be parsed as Echo gives UNEXPECTED_RESULT rather than a parser
            // exception.
            var e = await Assert.ThrowsAsync<HttpAppException>(() => new HttpTool(new DummyLogger()).Get<Echo>(_url));
            Assert.Equal("UNEXPECTED_RESULT", e.Code);
        }
    }
}

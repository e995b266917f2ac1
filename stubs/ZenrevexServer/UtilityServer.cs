/*
 * Stands in for the vendor's utility server: an HttpListener with one route per call the program
 * makes, 003's request and result classes as JSON. Registrations and fix requests live in memory;
 * a fix is answered with the .mxd the MxdFolder holds for the serial.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using ZENREVEX.Server.Entities;
using ZENREVEX.Server.Entities.Fixes;
using ZENREVEX.Server.Entities.Permission;
using ZENREVEX.Server.Entities.Registration;

namespace ZenrevexServer
{
    public class UtilityServer
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly string _basePath;
        private readonly Dictionary<string, Func<HttpListenerRequest, object>> _routes;

        public UtilityServer(string address, string mxdFolder)
        {
            _listener.Prefixes.Add(address);
            _basePath = new Uri(address).AbsolutePath;
            MxdFolder = Path.GetFullPath(mxdFolder ?? "Mxd");
            _routes = new Dictionary<string, Func<HttpListenerRequest, object>>
            {
                ["api/registration/register"] = r => Register(Read<RegisterArgs>(r)),
                ["api/permission/check"] = r => CheckPermission(Read<CheckPermissionArgs>(r)),
                ["api/fixes/create"] = r => CreateFixRequest(Read<CreateFixRequestArgs>(r)),
                ["api/fixes/upload"] = Upload,
                ["api/fixes/finish-upload"] = r => FinishUpload(Read<FinishUploadArgs>(r)),
                ["api/fixes/status"] = r => RequestStatus(Read<GetRequestStatusArgs>(r)),
                ["api/fixes/download-mxd"] = r => DownloadMxd(Read<DownloadMxdArgs>(r)),
                ["api/fixes/cancel"] = r => CancelFixRequest(Read<CancelFixRequestArgs>(r))
            };
        }

        public string MxdFolder { get; }

        /// <summary>
        /// How long a fix takes after its upload is finished.
        /// </summary>
        public TimeSpan FixDelay { get; set; }

        public ConcurrentDictionary<string, RegisterArgs> Registrations { get; } =
            new ConcurrentDictionary<string, RegisterArgs>();

        public ConcurrentDictionary<string, FixRequest> FixRequests { get; } =
            new ConcurrentDictionary<string, FixRequest>();

        public void Start()
        {
            _listener.Start();
            Task.Run(Listen);
        }

        public void Stop()
        {
            _listener.Close();
        }

        private async Task Listen()
        {
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception)
                {
                    return;
                }

                _ = Task.Run(() => Answer(context));
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var response = context.Response;
            try
            {
                var path = context.Request.Url.AbsolutePath.Substring(_basePath.Length);
                if (_routes.TryGetValue(path, out var route))
                {
                    var body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(route(context.Request)));
                    response.ContentType = "application/json";
                    response.OutputStream.Write(body, 0, body.Length);
                }
                else
                {
                    response.StatusCode = 404;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                response.StatusCode = 500;
            }

            response.Close();
        }

        private static T Read<T>(HttpListenerRequest request)
        {
            using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
            {
                return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
        }

        private RegisterResult Register(RegisterArgs args)
        {
            var mxd = FindMxd(args.SerialNumber);
            if (mxd == null) return new RegisterResult { Error = RegisterSnError.SnDoesNotExist };
            Registrations[args.SerialNumber] = args;
            return new RegisterResult
                { Ok = true, MxdFileName = Path.GetFileName(mxd), MxdFileData = File.ReadAllBytes(mxd) };
        }

        private CheckPermissionResult CheckPermission(CheckPermissionArgs args)
        {
            var granted = Registrations.ContainsKey(args.SerialNumber);
            return new CheckPermissionResult
                { Ok = true, IsPermissionGranted = granted, UserMessage = granted ? null : "The serial number is not registered." };
        }

        private CreateFixRequestResult CreateFixRequest(CreateFixRequestArgs args)
        {
            var id = Guid.NewGuid().ToString("N");
            FixRequests[id] = new FixRequest { Args = args };
            return new CreateFixRequestResult { FixRequestId = id };
        }

        private object Upload(HttpListenerRequest request)
        {
            var parts = MultipartForm.Read(request);
            var fix = parts.TryGetValue("FixRequestId", out var id) ? Find(Encoding.UTF8.GetString(id)) : null;
            if (fix == null || !parts.TryGetValue("file", out var file) || file.Length == 0) return new UploadFileResult();
            fix.File = file;
            return new UploadFileResult { Ok = true };
        }

        private ApiResult FinishUpload(FinishUploadArgs args)
        {
            var fix = Find(args.FixRequestId);
            if (fix?.File == null) return new ApiResult();
            fix.FinishedAt = DateTime.UtcNow;
            return new ApiResult { Ok = true };
        }

        private GetRequestStatusResult RequestStatus(GetRequestStatusArgs args)
        {
            var fix = Find(args.FixRequestId);
            if (fix?.FinishedAt == null || fix.Cancelled) return new GetRequestStatusResult();
            return new GetRequestStatusResult { Ok = true, IsFixResultReady = DateTime.UtcNow >= fix.FinishedAt + FixDelay };
        }

        private DownloadMxdResult DownloadMxd(DownloadMxdArgs args)
        {
            var fix = Find(args.FixRequestId);
            var mxd = fix?.FinishedAt == null || fix.Cancelled ? null : FindMxd(fix.Args.SerialNumber);
            if (mxd == null) return new DownloadMxdResult();
            return new DownloadMxdResult
                { Ok = true, FileName = Path.GetFileName(mxd), MxdFileData = File.ReadAllBytes(mxd) };
        }

        private ApiResult CancelFixRequest(CancelFixRequestArgs args)
        {
            var fix = Find(args.FixRequestId);
            if (fix != null) fix.Cancelled = true;
            return new ApiResult { Ok = fix != null };
        }

        private FixRequest Find(string id)
        {
            return id != null && FixRequests.TryGetValue(id, out var fix) ? fix : null;
        }

        /// <summary>
        /// The file named after the serial: &lt;serial&gt;.mxd or &lt;serial&gt;_&lt;anything&gt;.mxd.
        /// </summary>
        private string FindMxd(string serial)
        {
            if (serial == null || !Directory.Exists(MxdFolder)) return null;
            return Directory.GetFiles(MxdFolder, "*.mxd").OrderBy(f => f)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Split('_')[0] == serial);
        }
    }
}

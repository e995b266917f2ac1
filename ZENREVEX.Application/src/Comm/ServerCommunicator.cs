/*
 * Maps each server operation to a relative route and sends it through AppHttpTool, which joins the
 * route to the configured server address. Most calls post an args object and read a typed result.
 * The file upload instead sends a file together with form fields. Fix calls take the caller's
 * cancellation token, while registration, the permission check and fix cancellation run with none.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using ZENREVEX.Application.Comm.Tools;
using ZENREVEX.Server.Entities;
using ZENREVEX.Server.Entities.Fixes;
using ZENREVEX.Server.Entities.Permission;
using ZENREVEX.Server.Entities.Registration;

namespace ZENREVEX.Application.Comm
{
    public class ServerCommunicator
    {
        /// <summary>
        /// Routes have no leading slash, so they are appended to the path of the server address. A
        /// base path ending in "/svc/" gives ".../svc/api/fixes/create", while one ending in "/svc"
        /// has "svc" replaced.
        /// </summary>
        private const string REGISTER = "api/registration/register";
        private const string CHECK_PERMISSION = "api/permission/check";
        private const string CREATE_FIX_REQUEST = "api/fixes/create";
        private const string UPLOAD_FILE = "api/fixes/upload";
        private const string FINISH_UPLOAD = "api/fixes/finish-upload";
        private const string REQUEST_STATUS = "api/fixes/status";
        private const string DOWNLOAD_MXD = "api/fixes/download-mxd";
        private const string CANCEL_FIX_REQUEST = "api/fixes/cancel";

        private readonly AppHttpTool _httpTool;

        public ServerCommunicator(AppHttpTool httpTool)
        {
            _httpTool = httpTool;
        }

        public Task<RegisterResult> Register(RegisterArgs args)
        {
            return _httpTool.Post<RegisterResult>(REGISTER, args, CancellationToken.None);
        }

        public Task<CheckPermissionResult> CheckPermission(CheckPermissionArgs args)
        {
            return _httpTool.Post<CheckPermissionResult>(CHECK_PERMISSION, args, CancellationToken.None);
        }

        public Task<CreateFixRequestResult> CreateFixRequest(CreateFixRequestArgs args, CancellationToken cancellation)
        {
            return _httpTool.Post<CreateFixRequestResult>(CREATE_FIX_REQUEST, args, cancellation);
        }

        public Task<UploadFileResult> UploadFile(string fixRequestId, string filePath, CancellationToken cancellation)
        {
            // The request id is sent as a form field named FixRequestId next to the file, so the
            // server can attach the upload to the request made by CreateFixRequest.
            var fields = new Dictionary<string, string> { { "FixRequestId", fixRequestId } };
            return _httpTool.Upload<UploadFileResult>(UPLOAD_FILE, filePath, fields, cancellation);
        }

        public Task<ApiResult> FinishUpload(FinishUploadArgs args, CancellationToken cancellation)
        {
            return _httpTool.Post<ApiResult>(FINISH_UPLOAD, args, cancellation);
        }

        public Task<GetRequestStatusResult> GetRequestStatus(GetRequestStatusArgs args, CancellationToken cancellation)
        {
            return _httpTool.Post<GetRequestStatusResult>(REQUEST_STATUS, args, cancellation);
        }

        public Task<DownloadMxdResult> DownloadMxd(DownloadMxdArgs args, CancellationToken cancellation)
        {
            return _httpTool.Post<DownloadMxdResult>(DOWNLOAD_MXD, args, cancellation);
        }

        /// <summary>
        /// Takes no token because FixSessionTransmitter.Cancel calls it right after cancelling the
        /// transmission token. Reusing that token would stop this call too.
        /// </summary>
        public Task<ApiResult> CancelFixRequest(CancelFixRequestArgs args)
        {
            return _httpTool.Post<ApiResult>(CANCEL_FIX_REQUEST, args, CancellationToken.None);
        }
    }
}

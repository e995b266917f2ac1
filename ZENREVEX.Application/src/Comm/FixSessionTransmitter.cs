/*
 * Runs one fix round trip against the server through ServerCommunicator: create a request, upload
 * the session zip, finish the upload, poll the status until the fix is ready, then download the
 * corrected file. Each call goes through Step, which turns a thrown error or a failed reply into a
 * SessionTransmissionException tagged with its stage. Transmit and Cancel share the current
 * cancellation source and request id, so Cancel can stop the local work and ask the server to drop
 * the request.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BrisaVo.App.Logs;
using BrisaVo.App.Tools;
using ZENREVEX.Server.Entities.Fixes;

namespace ZENREVEX.Application.Comm
{
    public class FixSessionTransmitter : IFixSessionTransmitter
    {
        /// <summary>
        /// Wait between status polls. With MAX_POLLS at 60, the loop sleeps at most 59 times, about
        /// 295 seconds, before it gives up with an empty result.
        /// </summary>
        private static readonly TimeSpan _pollInterval = TimeSpan.FromSeconds(5);
        private const int MAX_POLLS = 60;

        private readonly ServerCommunicator _communicator;
        private readonly ILogger _logger;
        private CancellationTokenSource _cancellation;
        private string _fixRequestId;

        public FixSessionTransmitter(ServerCommunicator communicator, ILogger logger)
        {
            _communicator = communicator;
            _logger = logger;
        }

        /// <summary>
        /// Sends the session zip found in workDir for a fix and returns the corrected .mxd;
        /// null when cancelled.
        /// </summary>
        public async Task<FixTransmissionResult> Transmit(string serialNumber, string workDir, CreateFixRequestArgs args)
        {
            var cancellation = new CancellationTokenSource();
            // Stored before any await so Cancel reaches this run. A later Transmit replaces it,
            // and Cancel then stops only the newer run.
            _cancellation = cancellation;
            // Cleared so that Cancel does not ask the server to drop an earlier run's request
            // before this run has an id.
            _fixRequestId = null;
            var token = cancellation.Token;
            try
            {
                var request = await Step(() => _communicator.CreateFixRequest(args, token),
                    r => !string.IsNullOrEmpty(r.FixRequestId), SessionTransmissionError.FixTransmission);
                var id = _fixRequestId = request.FixRequestId;
                _logger.Log($"Fix request {id} for {serialNumber}");

                // GetFiles and First run inside the call, so a folder with no zip becomes an
                // UploadTransmission error. With several zips, the first name the file system
                // returns is sent.
                await Step(() => _communicator.UploadFile(id, Directory.GetFiles(workDir, "*.zip").First(), token),
                    r => r.Ok, SessionTransmissionError.UploadTransmission);
                await Step(() => _communicator.FinishUpload(new FinishUploadArgs { FixRequestId = id }, token),
                    r => r.Ok, SessionTransmissionError.FixTransmission);

                for (var poll = 1; ; poll++)
                {
                    var status = await Step(
                        () => _communicator.GetRequestStatus(new GetRequestStatusArgs { FixRequestId = id }, token),
                        r => r.Ok, SessionTransmissionError.SessionProcessing);
                    if (status.IsFixResultReady) break;
                    // A result whose File is null tells the caller that the server did not finish
                    // in time. That differs from null, which means cancelled.
                    if (poll == MAX_POLLS) return new FixTransmissionResult();
                    // A cancelled token makes Delay throw, and the catch below turns that into
                    // null.
                    await Task.Delay(_pollInterval, token).ConfigureAwait(false);
                }

                var mxd = await Step(() => _communicator.DownloadMxd(new DownloadMxdArgs { FixRequestId = id }, token),
                    r => r.Ok && r.MxdFileData != null, SessionTransmissionError.FixTransmission);
                return new FixTransmissionResult
                {
                    File = new FileContent { FileName = mxd.FileName, FileData = mxd.MxdFileData }
                };
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                // Any failure after the token is cancelled ends as null rather than an error,
                // including a wrapped SessionTransmissionException.
                return null;
            }
        }

        public async Task Cancel()
        {
            // The local token is cancelled first so the running step stops. The server request is
            // then dropped with a separate call that has no token.
            _cancellation?.Cancel();
            if (_fixRequestId == null) return;
            try
            {
                await _communicator.CancelFixRequest(new CancelFixRequestArgs { FixRequestId = _fixRequestId })
                    .ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // A failed server-side cancel is only logged, so Cancel does not throw for it.
                _logger.Warning($"Fix request {_fixRequestId} not cancelled: {e.Message}");
            }
        }

        private static async Task<T> Step<T>(Func<Task<T>> call, Func<T, bool> succeeded, SessionTransmissionError error)
        {
            T result;
            try
            {
                result = await call().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                throw new SessionTransmissionException(error, e.Message, e);
            }

            // A null reply, or one the predicate rejects, throws with no message, so the
            // exception's text is the stage name.
            if (result == null || !succeeded(result)) throw new SessionTransmissionException(error);
            return result;
        }
    }
}

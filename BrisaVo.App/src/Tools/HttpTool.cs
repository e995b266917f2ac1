/*
 * Sends JSON posts, gets and multipart uploads through one HttpClient shared by every instance,
 * and turns each response into a typed result or an HttpAppException. Calls that need
 * authorisation rely on SetAuthToken having set the bearer header first. All requests end in
 * ParseResult, which decides success only on status 200.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace BrisaVo.App.Tools
{
    public class HttpTool : IHttpTool
    {
        /// <summary>
        /// Static, so the client, its base settings and its authorisation header are shared by all
        /// HttpTool instances.
        /// </summary>
        private static readonly Lazy<HttpClient> _client = new Lazy<HttpClient>();
        private readonly BrisaVo.App.Logs.ILogger _logger;
        private readonly object _lock = new object();

        public HttpTool(BrisaVo.App.Logs.ILogger logger)
        {
            _logger = logger;
        }
        
        public void SetAuthToken(string token)
        {
            var headers = _client.Value.DefaultRequestHeaders;
            // Checks again inside the lock so concurrent callers with the same token replace the
            // header only once.
            if (headers.Authorization?.Parameter != token)
            {
                lock (_lock)
                {
                    if (headers.Authorization?.Parameter != token)
                    {
                        headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
                    }
                }
            }
        }

        public async Task<TResult> Get<TResult>(string url)
        {
            var response = await _client.Value.GetAsync(url).ConfigureAwait(false);
            return await ParseResult<TResult>(response);
        }

        public async Task<TResult> Post<TResult>(string url, object args)
        {
            return await Post<TResult>(url, args, CancellationToken.None);
        }

        public async Task<TResult> Post<TResult>(string url, object args, CancellationToken cancellation)
        {
            var response = await _client.Value.PostAsync(url, ToJsonContent(args), cancellation).ConfigureAwait(false);
            return await ParseResult<TResult>(response);
        }

        public async Task<TResult> Upload<TResult>(string url, string filePath, IDictionary<string, string> args)
        {
            return await Upload<TResult>(url, filePath, args, CancellationToken.None);
        }

        public async Task<TResult> Upload<TResult>(string url, byte[] fileContent, string fileName, IDictionary<string, string> args)
        {
            return await Upload<TResult>(url, fileContent, fileName, args, CancellationToken.None);
        }

        public async Task<TResult> Upload<TResult>(string url, byte[] fileContent, string fileName, IDictionary<string, string> args, CancellationToken cancellation)
        {
            var client = _client.Value;
            using (var stream = new MemoryStream(fileContent))
            using (var fileStreamContent = new StreamContent(stream))
            {
                // The file goes in the multipart part named file; each args entry is added as its
                // own string part keyed by its name.
                var content = new MultipartFormDataContent
                {
                    { fileStreamContent, "file", fileName }
                };

                foreach (var pair in args)
                {
                    content.Add(new StringContent(pair.Value), pair.Key);
                }

                var response = await client.PostAsync(url, content, cancellation).ConfigureAwait(false);
                return await ParseResult<TResult>(response);
            }
        }

        public async Task<TResult> Upload<TResult>(string url, string filePath, IDictionary<string, string> args, CancellationToken cancellation)
        {
            var client = _client.Value;
            var fileName = Path.GetFileName(filePath);
            // Disposing the StreamContent also disposes the file stream it wraps.
            using (var fileStreamContent =
                new StreamContent(File.Open(filePath, FileMode.Open, FileAccess.Read)))
            {
                var content = new MultipartFormDataContent
                {
                    { fileStreamContent, "file", fileName }
                };

                foreach (var pair in args)
                {
                    content.Add(new StringContent(pair.Value), pair.Key);
                }

                var response = await client.PostAsync(url, content, cancellation).ConfigureAwait(false);
                return await ParseResult<TResult>(response);
            }
        }

        /// <summary>
        /// Only 200 counts as success; any other status, including other 2xx codes, ends in an
        /// HttpAppException.
        /// </summary>
        private async Task<T> ParseResult<T>(HttpResponseMessage res)
        {
            if (res.StatusCode == HttpStatusCode.OK)
            {
                var content = await res.Content.ReadAsStringAsync().ConfigureAwait(false);
                // A string result is returned as the raw body without JSON parsing.
                if (typeof(T) == typeof(string))
                {
                    return (T)(object)content;
                }

                try
                {
                    return JsonConvert.DeserializeObject<T>(content);
                }
                catch (JsonReaderException ex)
                {
                    _logger.Error(ex, "Unexpected result");
                    throw new HttpAppException("UNEXPECTED_RESULT");
                }
            }

            if (res.StatusCode == HttpStatusCode.Unauthorized)
            {
                _logger.Warning("Unauthorized access");
                throw new HttpAppException("UNAUTHORIZED_ACCESS");
            }

            string body = null;
            // For 400 responses the body is read only so it can be logged.
            if (res.StatusCode == HttpStatusCode.BadRequest && res.Content != null)
            {
                body = await res.Content.ReadAsStringAsync();
            }
            _logger.Error("Unexpected result" + res?.ToString() + body);
            
            throw new HttpAppException("UNEXPECTED_RESULT");
        }

        private StringContent ToJsonContent(object obj)
        {
            return new StringContent(JsonConvert.SerializeObject(obj), Encoding.UTF8, "application/json");
        }

    }
}

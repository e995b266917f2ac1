using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BrisaVo.App.Tools
{
    public interface IHttpTool
    {
        void SetAuthToken(string token);
        Task<TResult> Get<TResult>(string url);
        Task<TResult> Post<TResult>(string url, object args);
        Task<TResult> Post<TResult>(string url, object args, CancellationToken cancellation);
        Task<TResult> Upload<TResult>(string url, string filePath, IDictionary<string, string> args);
        Task<TResult> Upload<TResult>(string url, string filePath, IDictionary<string, string> args, CancellationToken cancellation);
        Task<TResult> Upload<TResult>(string url, byte[] fileContent, string fileName, IDictionary<string, string> args);
        Task<TResult> Upload<TResult>(string url, byte[] fileContent, string fileName, IDictionary<string, string> args, CancellationToken cancellation);
    }
}

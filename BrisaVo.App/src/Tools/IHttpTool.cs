/*
 * Async HTTP helpers: Post sends arguments and Upload sends a file with string fields, each
 * returning a TResult and taking a cancellation token.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace BrisaVo.App.Tools
{
    public interface IHttpTool
    {
        Task<TResult> Post<TResult>(string url, object args, CancellationToken cancellation);
        Task<TResult> Upload<TResult>(string url, string filePath, IDictionary<string, string> args, CancellationToken cancellation);
    }
}

/*
 * Turns relative routes into absolute URLs and passes posts and uploads to IHttpTool with the
 * caller's token.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using BrisaVo.App.Tools;

namespace ZENREVEX.Application.Comm.Tools
{
    public class AppHttpTool
    {
        private readonly IHttpTool _httpTool;

        public AppHttpTool(IHttpTool httpTool)
        {
            _httpTool = httpTool;
        }

        public Task<TResult> Post<TResult>(string route, object args, CancellationToken cancellation)
        {
            return _httpTool.Post<TResult>(ToUrl(route), args, cancellation);
        }

        public Task<TResult> Upload<TResult>(string route, string filePath, IDictionary<string, string> args,
            CancellationToken cancellation)
        {
            return _httpTool.Upload<TResult>(ToUrl(route), filePath, args, cancellation);
        }

        /// <summary>
        /// Reads CommConfig.ServerAddress on each call, so a changed address applies to the next
        /// request. A null or relative address makes the Uri constructor throw before any request
        /// is sent.
        /// </summary>
        private static string ToUrl(string route)
        {
            return new Uri(new Uri(CommConfig.ServerAddress), route).ToString();
        }
    }
}

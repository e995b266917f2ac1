/*
 * Probes an address with one WebRequest and reports whether it is reachable as a bool instead of
 * throwing.
 */
using System;
using System.Net;
using System.Threading.Tasks;

namespace ZENREVEX.Application.Tools
{
    public static class InternetConnectionHelper
    {
        /// <summary>
        /// True when the address answers an HTTP request, whatever its status.
        /// </summary>
        public static async Task<bool> TestWithWebRequest(string url)
        {
            try
            {
                using (await WebRequest.Create(url).GetResponseAsync().ConfigureAwait(false))
                {
                    return true;
                }
            }
            catch (WebException e) when (e.Response != null)
            {
                e.Response.Dispose();
                return true;
            }
            catch (Exception)
            {
                // DNS failures, timeouts, refused connections and malformed or null URLs all give
                // false.
                return false;
            }
        }
    }
}

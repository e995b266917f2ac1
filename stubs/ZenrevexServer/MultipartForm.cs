/*
 * Stands in for the vendor's utility server: reads a multipart/form-data body (as the program's
 * HttpTool uploads it) into its parts by name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;

namespace ZenrevexServer
{
    public static class MultipartForm
    {
        private static readonly Encoding _latin1 = Encoding.GetEncoding(28591);

        public static Dictionary<string, byte[]> Read(HttpListenerRequest request)
        {
            var boundary = "--" + Regex.Match(request.ContentType, "boundary=\"?([^\";]+)").Groups[1].Value;
            string body;
            using (var memory = new MemoryStream())
            {
                request.InputStream.CopyTo(memory);
                body = _latin1.GetString(memory.ToArray());
            }

            var parts = new Dictionary<string, byte[]>();
            foreach (var part in body.Split(new[] { boundary }, StringSplitOptions.None))
            {
                var headerEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
                if (headerEnd < 0) continue;
                var name = Regex.Match(part.Substring(0, headerEnd), "[;\\s]name=\"?([^\";\\r\\n]+)");
                if (!name.Success) continue;
                // The part's content ends with the line break before the next boundary.
                var content = part.Substring(headerEnd + 4, part.Length - headerEnd - 6);
                parts[name.Groups[1].Value] = _latin1.GetBytes(content);
            }

            return parts;
        }
    }
}

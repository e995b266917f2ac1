/*
 * Makes a short random id from a new GUID.
 */
using System;

namespace BrisaVo.App.Tools
{
    public class IdGenerator
    {
        public static string NextId()
        {
            // 16 GUID bytes encode to 24 Base64 characters ending in two padding signs; the
            // replacements make it URL-friendly and Substring keeps the 22 data characters.
            return Convert.ToBase64String(Guid.NewGuid().ToByteArray())
                          .Replace("/", "_").Replace("+", "-").Substring(0, 22);
        }
    }
}

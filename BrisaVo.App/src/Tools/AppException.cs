/*
 * Application exception carrying a short Code next to its message; GetMessage joins them and the
 * inner exception into one line of text.
 */
using System;

namespace BrisaVo.App.Tools
{
    public class AppException : Exception
    {
        public string Code { get; }

        public AppException(string code) : base(code)
        {
            Code = code;
        }

        public AppException(string code, string message) : base(message)
        {
            Code = code;
        }

        /// <summary>
        /// Here the message also serves as the Code.
        /// </summary>
        public AppException(string message, Exception ex) : base(message, ex)
        {
            Code = message;
        }

        public string GetMessage()
        {
            // Trim drops the space when one part is empty; code E1 with message boom gives E1
            // boom.
            var msg = (Code + " " + Message).Trim();
            return InnerException == null ? msg : $"{msg} {InnerException}";
        }
    }
}

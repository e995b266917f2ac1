/*
 * Exception that records which transmission stage failed. When no message is given, its message is
 * the stage's enum name, such as "UploadTransmission".
 */
using System;

namespace ZENREVEX.Application.Comm
{
    public class SessionTransmissionException : Exception
    {
        public SessionTransmissionException(SessionTransmissionError error, string message = null, Exception inner = null)
            : base(message ?? error.ToString(), inner)
        {
            Error = error;
        }

        public SessionTransmissionError Error { get; }
    }
}

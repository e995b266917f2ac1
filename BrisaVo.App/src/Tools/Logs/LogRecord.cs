/*
 * Plain holder for one log entry's severity, exception and message.
 */
using System;

namespace BrisaVo.App.Tools.Logs
{
    class LogRecord : ILogRecord
    {
        public LogSeverity Severity { get; set; }

        public Exception Exception { get; set; }

        public string Message { get; set; }
    }
}

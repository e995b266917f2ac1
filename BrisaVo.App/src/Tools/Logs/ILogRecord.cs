/*
 * One log entry: a severity, an optional exception and a message.
 */
using System;

namespace BrisaVo.App.Tools.Logs
{
    public interface ILogRecord
    {
        LogSeverity Severity { get; }
        Exception Exception { get; }
        string Message { get; }
    }
}

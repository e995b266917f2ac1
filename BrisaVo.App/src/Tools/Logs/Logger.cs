/*
 * Sends each log call to every registered appender as a LogRecord of the matching severity, with
 * Log written as Info. One lock guards adding, writing and closing, so appenders get records one
 * at a time and in call order.
 */
using System;
using System.Collections.Generic;
using BrisaVo.App.Logs;

namespace BrisaVo.App.Tools.Logs
{
    public class Logger : ILogger
    {
        private readonly List<ILogAppender> _appenders = new List<ILogAppender>();
        private readonly object _lock = new object();

        public void AddAppender(ILogAppender appender)
        {
            lock (_lock)
            {
                _appenders.Add(appender);
            }
        }

        public void Error(Exception e)
        {
            Write(LogSeverity.Error, e, null);
        }

        public void Error(Exception e, string message)
        {
            Write(LogSeverity.Error, e, message);
        }

        public void Error(string message)
        {
            Write(LogSeverity.Error, null, message);
        }

        public void Warning(string message)
        {
            Write(LogSeverity.Warning, null, message);
        }

        public void Warning(Exception e, string message)
        {
            Write(LogSeverity.Warning, e, message);
        }

        public void Debug(string message)
        {
            Write(LogSeverity.Debug, null, message);
        }

        public void Log(string message)
        {
            Write(LogSeverity.Info, null, message);
        }

        public void Close()
        {
            lock (_lock)
            {
                // Each appender is closed but stays registered, so later writes still reach it.
                _appenders.ForEach(x => x.Close());
            }
        }

        private void Write(LogSeverity severity, Exception e, string message)
        {
            // The record is built outside the lock; Error(e) with no message leaves Message null.
            var record = new LogRecord { Severity = severity, Exception = e, Message = message };
            lock (_lock)
            {
                // An appender that throws stops delivery to the appenders after it, and the
                // exception reaches the caller.
                _appenders.ForEach(x => x.Log(record));
            }
        }
    }
}

/*
 * Writes log records to a file through Serilog, buffered and flushed to disk once a second.
 */
using System;
using Serilog;

namespace BrisaVo.App.Tools.Logs
{
    public class FileLogAppender : ILogAppender
    {
        private readonly Serilog.Core.Logger _log;

        public FileLogAppender(string filePath)
        {
            // MinimumLevel.Debug lets every severity through to the file.
            _log = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.File(filePath, outputTemplate:  "{Timestamp:HH:mm:ss.fff} [{Level}] {Message}{NewLine}{Exception}",
                    buffered: true, flushToDiskInterval: TimeSpan.FromMilliseconds(1000))
                .CreateLogger();
        }

        public void Log(ILogRecord record)
        {
            // Only Error and Warning keep their levels; every other severity is written as Debug,
            // and a null message becomes empty.
            if (record.Severity == LogSeverity.Error)
                _log.Error(record.Exception, record.Message ?? "");
            else if (record.Severity == LogSeverity.Warning)
                _log.Warning(record.Exception, record.Message ?? "");
            else
                _log.Debug(record.Exception, record.Message ?? "");
        }

        public void Close()
        {
            // Disposing the Serilog logger also writes out what is still buffered.
            _log.Dispose();
        }
    }
}

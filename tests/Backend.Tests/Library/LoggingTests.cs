/*
 * Tests Logger with its console and file appenders by capturing what they write. Also defines
 * ListAppender, an in-memory appender that HttpToolTests uses to inspect logged records.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BrisaVo.App.Tools.Logs;
using Xunit;

namespace Backend.Tests.Library
{
    /// <summary>
    /// Keeps every record in arrival order; Close has nothing to release.
    /// </summary>
    internal class ListAppender : ILogAppender
    {
        public readonly List<ILogRecord> Records = new List<ILogRecord>();

        public void Log(ILogRecord record)
        {
            Records.Add(record);
        }

        public void Close()
        {
        }
    }

    public class LoggingTests
    {
        [Fact]
        public void ConsoleAppenderWritesTheTimeOnTheDayClock()
        {
            var logger = new Logger();
            logger.AddAppender(new ConsoleLogAppender(new ExceptionTranslator()));
            var output = new StringWriter();
            var console = Console.Out;
            // Console output goes to a StringWriter. The finally block restores the real console
            // even if logging throws.
            Console.SetOut(output);
            try
            {
                logger.Error(new InvalidOperationException("boom"), "failed");
                logger.Debug("plain");
            }
            finally
            {
                Console.SetOut(console);
            }

            var lines = output.ToString().Split(new[] { Environment.NewLine }, StringSplitOptions.None);
            // The error line ends with severity, message, exception type and exception message.
            var error = Array.Find(lines, x => x.EndsWith(" Error. failed InvalidOperationException: boom"));
            // The line starts with the current hour on the 24-hour clock.
            Assert.Equal(DateTime.Now.ToString("HH"), error.Substring(0, 2));
            // One whole line is "plain " with a trailing space, so a debug line carries no time
            // prefix.
            Assert.Contains("plain ", lines);
        }

        [Fact]
        public void FileAppenderWritesEverySeverity()
        {
            // A unique name in the temp folder keeps test runs from sharing a file.
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".log");
            var logger = new Logger();
            logger.AddAppender(new FileLogAppender(file));

            logger.Error(new Exception("boom"));
            logger.Warning("careful");
            logger.Log("note");
            // Closing before reading makes the appender finish writing the file.
            logger.Close();

            var text = File.ReadAllText(file);
            File.Delete(file);
            Assert.Contains("[Error] ", text);
            Assert.Contains("System.Exception: boom", text);
            Assert.Contains("[Warning] careful", text);
            // Plain Log calls are written with Debug severity.
            Assert.Contains("[Debug] note", text);
        }
    }
}

/*
 * Writes log records to the console, turning any exception into text through an
 * IExceptionTranslator.
 */
using System;

namespace BrisaVo.App.Tools.Logs
{
    public class ConsoleLogAppender : ILogAppender
    {
        private readonly IExceptionTranslator _translator;

        public ConsoleLogAppender(IExceptionTranslator translator)
        {
            _translator = translator;
        }

        public void Log(ILogRecord record)
        {
            // Debug records print without time or severity.
            if (record.Severity == LogSeverity.Debug)
            {
                Console.WriteLine(record.Message + " " + _translator.Translate(record.Exception));
                return;
            }
            Console.WriteLine($"{DateTime.Now:HH:mm:ss} {record.Severity}. {record.Message} {_translator.Translate(record.Exception)}");
        }

        public void Close()
        {
        }
    }
}

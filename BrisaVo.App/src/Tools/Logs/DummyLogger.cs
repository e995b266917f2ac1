/*
 * Logger that accepts every call and discards it, for use where no logging is wanted.
 */
using System;

namespace BrisaVo.App.Tools.Logs
{
    public class DummyLogger : BrisaVo.App.Logs.ILogger
    {
        public void Error(Exception e)
        {
        }

        public void Error(Exception e, string message)
        {
        }

        public void Error(string message)
        {
        }

        public void Warning(string message)
        {
        }

        public void Warning(Exception e, string message)
        {
        }

        public void Debug(string message)
        {
        }

        public void Log(string message)
        {
        }

        public void Close()
        {
        }
    }
}

/*
 * Turns an exception into one line, such as "IOException: Disk full", leaving inner exceptions
 * out; null gives empty text.
 */
using System;

namespace BrisaVo.App.Tools.Logs
{
    public class ExceptionTranslator : IExceptionTranslator
    {
        public string Translate(Exception e)
        {
            if (e == null)
            {
                return "";
            }
            return $"{e.GetType().Name}: {e.Message}";
        }
    }
}

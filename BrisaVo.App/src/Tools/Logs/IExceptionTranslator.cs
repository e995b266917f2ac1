/*
 * Turns an exception into display text.
 */
using System;

namespace BrisaVo.App.Tools.Logs
{
    public interface IExceptionTranslator
    {
        string Translate(Exception e);
    }
}

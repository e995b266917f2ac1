/*
 * Shows warnings and errors to the user, with an optional exception and a readable message.
 */
using System;
using ZENREVEX.Application.Controls.MessageDialog;

namespace ZENREVEX.Application.AppCore.Tools
{
    public interface IErrorDialog
    {
        void Warning(string humanMessage);
        void Warning(Exception e, string humanMessage);
        void Error(Exception e, string humanMessage);
        void Error(Exception e);
        void Error(string message);
    }
}

/*
 * The application's modal message service for errors from exceptions or text, warnings,
 * information and confirmations, each with an optional caption. Error(string) and the Confirmation
 * variants return the WPF MessageBoxResult of the user's choice. MessageDialogImage lists the icon
 * kinds that one Error overload accepts.
 */
using System;
using System.Windows;
using BrisaVo.SDK.Exceptions;

namespace ZENREVEX.Application.Controls.MessageDialog
{
    public interface IMessageDialog
    {
        void Error(Exception ex, string message);
        void Error(Exception ex, MessageDialogImage image);
        void Error(string caption, Exception ex, string message);
        MessageBoxResult Error(string message);

        void Warning(string message);
        void Warning(string message, bool skipLogging);
        void Warning(string caption, string message, bool skipLogging);

        void Warning(UserException ex);
        void Information(string message);
        void Information(string caption, string message);
        MessageBoxResult Confirmation(string message);
        MessageBoxResult Confirmation(string caption, string message);
        MessageBoxResult ConfirmationBinary(string message);
        MessageBoxResult ConfirmationBinary(string caption,string message);
        MessageBoxResult ConfirmationBinary(string caption,string message, string type);
    }

    public enum MessageDialogImage
    {
        Warning,
        Question,
        Information,
        Error,
        Ok
    }
}

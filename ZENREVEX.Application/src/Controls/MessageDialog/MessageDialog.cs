/*
 * Shows message boxes for errors, warnings, information and questions. It logs errors through
 * ILogger first, and warnings too unless told to skip. Every overload ends in Show, which turns an
 * icon name into a MessageBoxImage, opens the box on the application's dispatcher and returns the
 * button pressed.
 */
using System;
using System.Windows;
using BrisaVo.App.Logs;
using BrisaVo.SDK.Exceptions;

namespace ZENREVEX.Application.Controls.MessageDialog
{
    public class MessageDialog : IMessageDialog
    {
        private readonly ILogger _logger;

        public MessageDialog(ILogger logger)
        {
            _logger = logger;
        }

        public void Error(Exception ex, string message)
        {
            Error("Error", ex, message);
        }

        /// <summary>
        /// Logs the exception and shows the exception's own message. The icon comes from the
        /// MessageDialogImage name, which must match a MessageBoxImage name or no icon is shown.
        /// </summary>
        public void Error(Exception ex, MessageDialogImage image)
        {
            _logger.Error(ex);
            Show("Error", ex.Message, MessageBoxButton.OK, image.ToString());
        }

        /// <summary>
        /// The exception is logged together with the message, but only the message is shown, not
        /// the exception's text.
        /// </summary>
        public void Error(string caption, Exception ex, string message)
        {
            _logger.Error(ex, message);
            Show(caption, message, MessageBoxButton.OK, "Error");
        }

        public MessageBoxResult Error(string message)
        {
            _logger.Error(message);
            return Show("Error", message, MessageBoxButton.OK, "Error");
        }

        public void Warning(string message)
        {
            Warning("Warning", message, false);
        }

        /// <summary>
        /// skipLogging suppresses only the log entry; the box is shown either way.
        /// </summary>
        public void Warning(string message, bool skipLogging)
        {
            Warning("Warning", message, skipLogging);
        }

        public void Warning(string caption, string message, bool skipLogging)
        {
            if (!skipLogging)
            {
                _logger.Warning(message);
            }

            Show(caption, message, MessageBoxButton.OK, "Warning");
        }

        public void Warning(UserException ex)
        {
            Warning(ex.Message);
        }

        public void Information(string message)
        {
            Information("Information", message);
        }

        public void Information(string caption, string message)
        {
            Show(caption, message, MessageBoxButton.OK, "Information");
        }

        public MessageBoxResult Confirmation(string message)
        {
            return Confirmation("Confirmation", message);
        }

        /// <summary>
        /// Yes, No and Cancel come back as distinct results, so callers must handle Cancel.
        /// ConfirmationBinary offers only Yes and No.
        /// </summary>
        public MessageBoxResult Confirmation(string caption, string message)
        {
            return Show(caption, message, MessageBoxButton.YesNoCancel, "Question");
        }

        public MessageBoxResult ConfirmationBinary(string message)
        {
            return ConfirmationBinary("Confirmation", message);
        }

        public MessageBoxResult ConfirmationBinary(string caption, string message)
        {
            return ConfirmationBinary(caption, message, "Question");
        }

        /// <summary>
        /// type is a MessageBoxImage name such as "Warning" and sets the icon.
        /// </summary>
        public MessageBoxResult ConfirmationBinary(string caption, string message, string type)
        {
            return Show(caption, message, MessageBoxButton.YesNo, type);
        }

        // Shown on the UI thread; image is a MessageBoxImage name.
        private static MessageBoxResult Show(string caption, string message, MessageBoxButton button, string image)
        {
            // An unknown name leaves icon at its default, MessageBoxImage.None, so the box shows
            // no icon instead of failing.
            Enum.TryParse(image, out MessageBoxImage icon);
            // Dispatcher.Invoke blocks the calling thread until the box closes, then returns the
            // pressed button.
            return System.Windows.Application.Current.Dispatcher.Invoke(() => MessageBox.Show(message, caption, button, icon));
        }
    }
}

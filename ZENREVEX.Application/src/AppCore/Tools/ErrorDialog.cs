/*
 * Shows warnings and errors through the message dialog; only the warning that carries an exception
 * is also logged.
 */
using System;
using BrisaVo.App.Logs;
using ZENREVEX.Application.AppCore.Localization;
using ZENREVEX.Application.Controls.MessageDialog;

namespace ZENREVEX.Application.AppCore.Tools
{
    public class ErrorDialog : IErrorDialog
    {
        /// <summary>
        /// The dialog is resolved from Di on each access rather than stored.
        /// </summary>
        private IMessageDialog _messageDialog => Di.Get<IMessageDialog>();
        private readonly ILogger _logger;

        public ErrorDialog(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Shows the message without logging it.
        /// </summary>
        public void Warning(string humanMessage)
        {
            _messageDialog.Warning(humanMessage);
        }

        public void Warning(Exception e, string humanMessage)
        {
            _logger.Warning(e, humanMessage);
            _messageDialog.Warning(humanMessage, true);
        }

        public void Error(Exception e, string humanMessage)
        {
            _messageDialog.Error(e, humanMessage);
        }

        public void Error(Exception e)
        {
            // The localized unexpected-error text is used as the message.
            _messageDialog.Error(e, Lang.Error.UnexpectedError);
        }

        public void Error(string message)
        {
            _messageDialog.Error(message);
        }
    }
}

/*
 * Writes the registration form's data to a local JSON file. Save builds a RegistrationInfo from
 * the form, serializes it with Newtonsoft.Json and writes it to StrFile plus ".json" inside
 * StrPath. Any exception is logged and shown in a warning dialog and is not rethrown, so callers
 * can't tell whether the save worked.
 */
using System;
using System.IO;
using BrisaVo.App.Logs;
using Newtonsoft.Json;
using ZENREVEX.Application.Controls.MessageDialog;

namespace ZENREVEX.Application.Views.Registration
{
    public class LocalRegistrationInfo : RegistrationInfo
    {
        private readonly RegistrationForm _registrationForm;
        private readonly ILogger _logger;

        public LocalRegistrationInfo(RegistrationForm registrationForm)
        {
            _registrationForm = registrationForm;
            this._logger = Di.Get<ILogger>();
        }

        public void Save()
        {
            try
            {
                var registrationInfo = RegistrationInfo.Create(_registrationForm);
                var jsonString = JsonConvert.SerializeObject(registrationInfo);
                // An existing file with the same name is overwritten, and the using block flushes
                // and closes the writer before Save returns.
                using (StreamWriter writer = new StreamWriter(Path.Combine(_registrationForm.StrPath, _registrationForm.StrFile + ".json")))
                {
                    writer.Write(jsonString);
                }
            }
            catch (Exception exception)
            {
                _logger.Error(exception, "Saving client info into file");
                Di.Get<IMessageDialog>().Warning("Saving Issue",
                    "\nYour registration information could not be saved locally.\n", false);
            }
        }
    }
}

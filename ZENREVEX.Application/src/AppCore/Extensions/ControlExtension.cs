using System;
using System.Windows.Forms;

namespace ZENREVEX.Application.AppCore.Extensions
{
    public static class ControlExtension
    {
        public static void ExecuteInUi(this Control control, Action action)
        {
            if (control != null && control.InvokeRequired)
            {
                // If does not dispose and close the app by Alt + F4 attempts posting to closed window and crashes.
                if (!control.IsDisposed)
                {
                    control.Invoke(action);
                }

                return;
            }

            action();
        }

        public static void ExecuteInUiAsync(this Control control, Action action)
        {
            if (control.InvokeRequired)
            {
                control.BeginInvoke(action);
                return;
            }

            action();
        }
    }
}

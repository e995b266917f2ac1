/*
 * Runs an action synchronously on the WPF application's dispatcher thread, blocking until it
 * finishes.
 */
using System;

namespace ZENREVEX.Application
{
    public class UiThread : IUiThread
    {
        public void Execute(Action action)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(action);
        }
    }
}

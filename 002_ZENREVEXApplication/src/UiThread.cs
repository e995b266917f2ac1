using System;

namespace ZENREVEX.Application
{
    public class UiThread : IUiThread
    {
        public void Execute(Action action)
        {
            var dispatcher = System.Windows.Application.Current.Dispatcher;
            if (dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                dispatcher.Invoke(action);
            }
        }
    }
}

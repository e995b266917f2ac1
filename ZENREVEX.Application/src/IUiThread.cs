/*
 * Runs an action through the UI thread executor that AppNavigator receives.
 */
using System;

namespace ZENREVEX.Application
{
    public interface IUiThread
    {
        void Execute(Action action);
    }
}

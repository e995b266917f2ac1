/*
 * Registers callbacks that receive the current AppState.
 */
using System;

namespace ZENREVEX.Application.State
{
    public interface IStateListenerSubscriber
    {
        void SubscribeStateListener(Action<AppState> executor);
    }
}

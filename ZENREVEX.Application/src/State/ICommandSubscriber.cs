/*
 * Registers and removes handlers per act code; subscribing returns an Action.
 */
using System;

namespace ZENREVEX.Application.State
{
    public interface ICommandSubscriber
    {
        Action SubscribeCommand(string act, Action<IAct> action);
        void UnSubscribeCommand(string act, Action<IAct> action);
    }
}

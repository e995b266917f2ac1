/*
 * Keeps a list of handlers for each act code under one lock. Subscribing returns an action that
 * removes that handler again.
 */
using System;
using System.Collections.Generic;

namespace ZENREVEX.Application.State
{
    /// <summary>
    /// Runs the handlers subscribed to a command code for each act with that code that the store
    /// consumes.
    /// </summary>
    public class AppCommandMiddleWare : IStoreMiddleware<AppState>, ICommandSubscriber
    {
        private readonly object _lock = new object();
        private readonly Dictionary<string, List<Action<IAct>>> _handlers = new Dictionary<string, List<Action<IAct>>>();

        public Action SubscribeCommand(string act, Action<IAct> action)
        {
            lock (_lock)
            {
                if (!_handlers.TryGetValue(act, out var list))
                {
                    _handlers[act] = list = new List<Action<IAct>>();
                }
                // The same action may be added twice, and it then runs twice. Each unsubscribe
                // removes one occurrence.
                list.Add(action);
            }
            return () => UnSubscribeCommand(act, action);
        }

        public void UnSubscribeCommand(string act, Action<IAct> action)
        {
            lock (_lock)
            {
                if (_handlers.TryGetValue(act, out var list))
                {
                    list.Remove(action);
                }
            }
        }

        public void Execute(IList<IAct> acts, AppState state)
        {
            foreach (var act in acts)
            {
                Action<IAct>[] handlers;
                lock (_lock)
                {
                    // A copy is taken under the lock and run outside it, so handlers may subscribe
                    // or unsubscribe without changing the run in progress.
                    handlers = _handlers.TryGetValue(act.Code, out var list) ? list.ToArray() : new Action<IAct>[0];
                }
                foreach (var handler in handlers)
                {
                    // An exception from a handler is not caught here. It skips the remaining
                    // handlers and acts and reaches the caller that dispatched.
                    handler(act);
                }
            }
        }
    }
}

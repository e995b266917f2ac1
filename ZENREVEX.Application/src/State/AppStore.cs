/*
 * The Dispatcher wraps this store, so every dispatched act comes back through Consume.
 */
using System.Collections.Generic;

namespace ZENREVEX.Application.State
{
    /// <summary>
    /// Reduces the consumed acts into the state under a lock, then hands them to every middleware
    /// outside it. Acts arrive from the UI thread and from recording and replay continuations.
    /// </summary>
    public class AppStore : IAppStore
    {
        private readonly object _lock = new object();
        private readonly IReducer<AppState> _reducer;
        private readonly List<IStoreMiddleware<AppState>> _middlewares = new List<IStoreMiddleware<AppState>>();
        private AppState _state;

        public AppStore(IReducer<AppState> reducer)
        {
            _reducer = reducer;
            _state = reducer.GetInitial();
            Dispatcher = new StoreDispatcher(this);
        }

        public IDispatcher Dispatcher { get; }

        public AppState GetState()
        {
            lock (_lock)
            {
                return _state;
            }
        }

        public void Subscribe(IStoreMiddleware<AppState> middleware)
        {
            lock (_lock)
            {
                _middlewares.Add(middleware);
            }
        }

        public void Consume(IList<IAct> acts)
        {
            AppState state;
            IStoreMiddleware<AppState>[] middlewares;
            lock (_lock)
            {
                // Acts apply in order. Starting from StateId 0, a batch of PALETTE_CHANGED, an
                // unknown code and PLAYER_STOPPED ends at StateId 2.
                foreach (var act in acts)
                {
                    if (_reducer.IsApplicable(act))
                    {
                        _state = _reducer.Reduce(_state, act);
                    }
                }
                // The state and the middleware list are copied together. Each middleware then sees
                // the state right after this batch, even if another batch lands meanwhile.
                state = _state;
                middlewares = _middlewares.ToArray();
            }

            foreach (var middleware in middlewares)
            {
                // Every act goes to the middlewares, including those the reducer ignored, so
                // command handlers can react to codes that do not change the state.
                middleware.Execute(acts, state);
            }
        }
    }
}

/*
 * Middleware that receives a batch of acts together with the store's state.
 */
using System.Collections.Generic;

namespace ZENREVEX.Application.State
{
    public interface IStoreMiddleware<TState>
    {
        void Execute(IList<IAct> acts, TState state);
    }
}

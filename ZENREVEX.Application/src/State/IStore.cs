/*
 * Holds typed state, exposes its dispatcher, accepts middleware and consumes batches of acts.
 */
namespace ZENREVEX.Application.State
{
    public interface IStore<TState> : IActConsumer where TState : IState
    {
        IDispatcher Dispatcher { get; }

        TState GetState();
        void Subscribe(IStoreMiddleware<TState> middleware);
    }
}

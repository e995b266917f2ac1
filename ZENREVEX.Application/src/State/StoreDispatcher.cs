/*
 * Wraps a code in an Act and hands it to the consumer as a batch of one act.
 */
using System.Threading.Tasks;

namespace ZENREVEX.Application.State
{
    public class StoreDispatcher : IDispatcher
    {
        private readonly IActConsumer _consumer;

        public StoreDispatcher(IActConsumer consumer)
        {
            _consumer = consumer;
        }

        public void Dispatch(string act)
        {
            Dispatch(new Act(act));
        }

        public void Dispatch(IAct act)
        {
            _consumer.Consume(new[] { act });
        }

        public Task DispatchAsync(string act)
        {
            return DispatchAsync(new Act(act));
        }

        public Task DispatchAsync(IAct act)
        {
            // Runs the dispatch on the thread pool, so middleware handlers run off the caller's
            // thread and their exceptions fault the returned task.
            return Task.Run(() => Dispatch(act));
        }
    }
}

/*
 * Receives acts in batches as a list, not one at a time.
 */
using System.Collections.Generic;

namespace ZENREVEX.Application.State
{
    public interface IActConsumer
    {
        void Consume(IList<IAct> acts);
    }
}

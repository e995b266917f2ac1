using System.Threading.Tasks;

namespace ZENREVEX.Application.Domain.Events
{
    /// <summary>
    /// No domain event has a handler yet, so an event is accepted and nothing runs.
    /// </summary>
    public class DomainEventDispatcher : IDomainEventDispatcher
    {
        public Task HandleAsync(IDomainEvent domainEvent)
        {
            return Task.CompletedTask;
        }
    }
}

/*
 * Dispatcher and handler share one async signature that takes a single domain event.
 */
using System.Threading.Tasks;

namespace ZENREVEX.Application.Domain.Events
{
    public interface IDomainEventDispatcher
    {
        Task HandleAsync(IDomainEvent domainEvent);
    }

    public interface IDomainEventHandler
    {
        Task HandleAsync(IDomainEvent domainEvent);
    }
}

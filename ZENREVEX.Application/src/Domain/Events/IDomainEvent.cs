/*
 * Marker interface with no members, for events passed to DomainEventDispatcher.HandleAsync.
 */
namespace ZENREVEX.Application.Domain.Events
{
    public interface IDomainEvent
    {
    }
}

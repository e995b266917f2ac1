/*
 * An object that exposes its domain events as a changeable list.
 */
using System.Collections.Generic;
using ZENREVEX.Application.Domain.Events;

namespace ZENREVEX.Application.Domain
{
    public interface IDomainEventHolder
    {
        IList<IDomainEvent> DomainEvents { get; }
    }

}

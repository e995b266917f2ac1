/*
 * View model contract that exposes an OnViewLoaded action.
 */
using System;

namespace ZENREVEX.Application.AppCore
{
    public interface IViewModel
    {
        Action OnViewLoaded { get; }
    }
}

/*
 * Store interface bound to AppState; it declares no members of its own.
 */
namespace ZENREVEX.Application.State
{
    public interface IAppStore : IStore<AppState>
    {
    }
}

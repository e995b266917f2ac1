/*
 * Sends acts by code or as objects, either synchronously or as a Task.
 */
using System.Threading.Tasks;

namespace ZENREVEX.Application.State
{
    public interface IDispatcher
    {
        void Dispatch(string act);
        void Dispatch(IAct act);
        Task DispatchAsync(string act);
        Task DispatchAsync(IAct act);
    }

}

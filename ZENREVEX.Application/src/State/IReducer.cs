/*
 * Supplies the initial state, builds a new state from an old one and an act, and filters acts with
 * IsApplicable.
 */
namespace ZENREVEX.Application.State
{
    public interface IReducer<T> where T: IState
    {
        T GetInitial();
        T Reduce(T old, IAct act);
        bool IsApplicable(IAct act);
    }

}

/*
 * A state object identified by a settable integer StateId.
 */
namespace ZENREVEX.Application.State
{
    public interface IState
    {
        int StateId { get; set; }
    }

}

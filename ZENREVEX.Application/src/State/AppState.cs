/*
 * State holding only a counter, which AppReducer raises by one for each applicable act.
 */
namespace ZENREVEX.Application.State
{
    public class AppState : IState
    {
        public int StateId { get; set; }
    }
}

/*
 * Accepts a mediator command through Publish, whose body takes no action.
 */
namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    class SpMediator
    {
        public void Publish(ISpMediatorCommand command)
        {
        }
    }
}

/*
 * Mediator command contract; it declares no members.
 */
namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    public interface ISpMediatorCommand
    {
    }
}

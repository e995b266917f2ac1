/*
 * The player's modes: idle, recording or replaying a session.
 */
namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    public enum PlayerStatus
    {
        Idle,
        Record,
        Replay
    }
}

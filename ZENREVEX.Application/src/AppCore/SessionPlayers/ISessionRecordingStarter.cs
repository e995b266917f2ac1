/*
 * Pairs the session prepared for recording with a delegate that starts recording only when
 * invoked.
 */
using System;
using System.Threading.Tasks;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    public interface ISessionRecordingStarter
    {
        ISession Session { get; }
        Func<Task> StartRecording { get; }
    }

}

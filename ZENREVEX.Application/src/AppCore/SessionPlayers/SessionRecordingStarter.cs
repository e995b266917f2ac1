/*
 * Holds a prepared recording session and the delegate that begins recording it when the caller
 * invokes it.
 */
using System;
using System.Threading.Tasks;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    class SessionRecordingStarter : ISessionRecordingStarter
    {
        public ISession Session { get; set; }

        public Func<Task> StartRecording { get; set; }
    }
}

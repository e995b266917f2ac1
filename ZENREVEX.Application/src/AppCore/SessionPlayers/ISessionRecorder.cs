/*
 * Records a session asynchronously until Stop, and reports its PlayerStatus.
 */
using System;
using System.Threading.Tasks;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.SessionPlayers
{
    public interface ISessionRecorder : IDisposable
    {
        Task Start(ISession session);
        void Stop();

        PlayerStatus Status { get; }
    }

}

/*
 * Contract for sending a fix session and cancelling it, implemented by FixSessionTransmitter.
 */
using System.Threading.Tasks;
using ZENREVEX.Server.Entities.Fixes;

namespace ZENREVEX.Application.Comm
{
    public interface IFixSessionTransmitter
    {
        Task<FixTransmissionResult> Transmit(string serialNumber, string workDir, CreateFixRequestArgs args);
        Task Cancel();
    }
}

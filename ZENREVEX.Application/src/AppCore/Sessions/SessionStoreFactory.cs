/*
 * Builds session stores whose accept action appends incoming frames to the store's own raw data.
 */
using BrisaVo.App.Devices;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Devices;
using BrisaVo.SDK.Models;

namespace ZENREVEX.Application.AppCore.Sessions
{
    public class SessionStoreFactory
    {
        private readonly AcceptActionFactory _acceptActionFactory;

        public SessionStoreFactory(AcceptActionFactory acceptActionFactory)
        {
            _acceptActionFactory = acceptActionFactory;
        }

        /// <summary>
        /// An empty store for recording from the device: raw frames of the device's frame size.
        /// </summary>
        public ISessionStore Create(IMexDevice device, IDeviceInfo deviceInfo)
        {
            // The new data has a null name, original units and the device attached.
            return Create(new SessionData(deviceInfo.FrameSize, null, BrisaVoDataUnits.Original) { Device = device });
        }

        public ISessionStore Create(SessionData dataRaw)
        {
            // The same data object is both DataRaw and the target of the accept action, so
            // accepted frames show up in DataRaw.
            return new SessionStore(dataRaw, _acceptActionFactory.Create(dataRaw));
        }
    }
}

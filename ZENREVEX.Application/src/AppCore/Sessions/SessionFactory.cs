/*
 * Builds a new session for a device: it creates a store for the device, copies the given masks
 * into the store's processed data (or into its raw data when there is none), and wraps the store
 * in a Session with the given name.
 */
using BrisaVo.App.Devices;
using BrisaVo.App.Masks;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Devices;

namespace ZENREVEX.Application.AppCore.Sessions
{     
    public class SessionFactory
    {
        private readonly SessionStoreFactory _sessionStoreFactory;
        private readonly SessionMaskCopier _maskCopier;

        public SessionFactory(SessionStoreFactory sessionStoreFactory, SessionMaskCopier maskCopier)
        {
            _sessionStoreFactory = sessionStoreFactory;
            _maskCopier = maskCopier;
        }

        public ISession Create(IMexDevice device, IDeviceInfo deviceInfo, string name, DrawnMaskCollection masks = null)
        {
            var store = _sessionStoreFactory.Create(device, deviceInfo);
            _maskCopier.Copy(masks, store.Data ?? store.DataRaw);
            return new Session(device, store, name);
        }

        public ISession Create(ISession session)
        {
            // Starts a new session on the same device and carries over the old session's masks.
            return Create(session.Device, session.Device.GetDeviceInfo(), "Fly", session.Masks);
        }
    }
}

using BrisaVo.App.Devices;
using BrisaVo.App.Sessions;

namespace ZENREVEX.Application.AppCore.Sessions
{
    public class SessionStoreRebuilder
    {
        private readonly SessionStoreFactory _sessionStoreFactory;

        public SessionStoreRebuilder(SessionStoreFactory sessionStoreFactory)
        {
            _sessionStoreFactory = sessionStoreFactory;
        }

        /// <summary>
        /// Gives the session a new store over its raw device frames; sessions without them (CSV
        /// imports) stay as they are. The store processes nothing, so the device's settings do not
        /// change the frames.
        /// </summary>
        public void Rebuild(IMexDevice device, ISession session)
        {
            if (session.DataRaw is SessionData dataRaw)
            {
                ((Session)session).AcceptStore(_sessionStoreFactory.Create(dataRaw));
            }
        }
    }
}

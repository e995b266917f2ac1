using System;
using System.Collections.Generic;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Models;

namespace ZENREVEX.Application.AppCore.Sessions
{
    /// <summary>
    /// Raw frames in device units. Nothing is processed from them, so Data is the raw data itself,
    /// as for a session loaded in device units.
    /// </summary>
    public class SessionStore : ISessionStore
    {
        private readonly Action<IEnumerable<IDataFrame>> _accept;

        public SessionStore(ISessionData dataRaw, Action<IEnumerable<IDataFrame>> accept)
        {
            DataRaw = dataRaw;
            _accept = accept;
        }

        public ISessionData Data => DataRaw;

        public ISessionData DataRaw { get; }

        public void AcceptFrames(IEnumerable<IDataFrame> frames)
        {
            _accept(frames);
        }
    }
}

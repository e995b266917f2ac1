/*
 * Holds a session's data and its raw data, and takes new device frames into them.
 */
using System.Collections.Generic;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Sessions
{
    public interface ISessionStore
    {
        ISessionData Data { get; }
        ISessionData DataRaw { get; }
        void AcceptFrames(IEnumerable<IDataFrame> frames);
    }
}

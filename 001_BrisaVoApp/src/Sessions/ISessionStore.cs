using System.Collections.Generic;
using BrisaVo.SDK.Models;

namespace BrisaVo.App.Sessions
{
    public interface ISessionStore
    {
        /// <summary>
        /// Processed data; null when nothing is processed.
        /// </summary>
        ISessionData Data { get; }
        ISessionData DataRaw { get; }
        void AcceptFrames(IEnumerable<IDataFrame> frames);
        IDataFrame GetFrame(int index);
        IDataFrameInfo GetFrameInfo(int index);
    }
}

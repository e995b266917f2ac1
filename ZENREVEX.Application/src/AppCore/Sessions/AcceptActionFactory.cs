using System;
using System.Collections.Generic;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Models;

namespace ZENREVEX.Application.AppCore.Sessions
{
    /// <summary>
    /// Builds the step that takes a batch of device frames into a store's data.
    /// </summary>
    public class AcceptActionFactory
    {
        public Action<IEnumerable<IDataFrame>> Create(SessionData data)
        {
            return frames =>
            {
                foreach (var frame in frames)
                {
                    data.AddFrame(frame);
                }
            };
        }
    }
}

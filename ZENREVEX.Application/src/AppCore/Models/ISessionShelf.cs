/*
 * The set of open sessions with one current session: load from file paths, add, delete and select
 * by index or last added.
 */
using System.Collections.Generic;
using BrisaVo.App.Sessions;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.Models
{
    public interface ISessionShelf
    {
        IList<ISession> Get();
        ISession GetCurrent();
        void LoadSessions(IEnumerable<string> paths);
        void DeleteCurrent();
        void DeleteByNames(IEnumerable<string> sessionNames);

        void Add(ISessionData newSessionData);
        void Add(ISession newSession);

        void SetLastAdded();
        void SetByIndex(int sessionIndex);
    }

}

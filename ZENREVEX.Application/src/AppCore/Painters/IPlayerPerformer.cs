/*
 * A named painter attached to a session player and its formula pack, which draws frames, shows,
 * hides, enables or disables itself, and follows player status.
 */
using System;
using ZENREVEX.Application.AppCore.Formula;
using ZENREVEX.Application.AppCore.SessionPlayers;

namespace ZENREVEX.Application.AppCore.Painters
{
    public interface IPlayerPerformer : IDisposable
    {
        string Name { get; }

        void Assign(ISessionPlayer player, IFormulaPack formulaPack);

        void Draw(int frameNo);
        void Show();
        void Hide();

        bool IsActive { get; }
        void Disable();
        void Enable();

        void ChangeStatus(PlayerStatus status);
    }
}

namespace ZENREVEX.Application.State
{
    public class AppReducer : IReducer<AppState>
    {
        public AppState GetInitial()
        {
            return new AppState();
        }

        /// <summary>
        /// Each applicable act gives a new state with the next StateId.
        /// </summary>
        public AppState Reduce(AppState old, IAct act)
        {
            return new AppState { StateId = old.StateId + 1 };
        }

        public bool IsApplicable(IAct act)
        {
            return act.Code == Act.PALETTE_CHANGED
                || act.Code == Act.RECORDING_STARTED
                || act.Code == Act.PLAYER_STOPPED;
        }
    }
}

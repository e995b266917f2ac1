/*
 * Act carrying a string code. The three constant codes are the ones AppReducer counts as state
 * changes; other codes reach the middlewares without changing the state.
 */
namespace ZENREVEX.Application.State
{
    public class Act : IAct
    {
        public static readonly string PALETTE_CHANGED = "PALETTE_CHANGED";
        public static readonly string RECORDING_STARTED = "RECORDING_STARTED";
        public static readonly string PLAYER_STOPPED = "PLAYER_STOPPED";

        public Act(string code)
        {
            Code = code;
        }

        public string Code { get; }
        public object Argument { get; }
    }
}

/*
 * Holds error code strings for fix requests, each equal to its own field name.
 */
namespace ZENREVEX.Server.Entities.Fixes
{
    public class FixRequestError
    {
        /// <summary>
        /// Example: nameof makes IncorrectFixRequest hold the text "IncorrectFixRequest".
        /// </summary>
        public static string IncorrectFixRequest = nameof(IncorrectFixRequest);

        public static string IncorrectFileSize = nameof(IncorrectFileSize);
    }
}

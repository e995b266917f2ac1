/*
 * Declares the fixed set of command names the menu and toolbar send into the app, as one read-only
 * static string per command. Senders and handlers that both refer to these fields agree on the
 * exact text. The struct holds no instance data, so a Command value itself carries nothing.
 */
using System.Linq;

namespace ZENREVEX.Application.State
{
    /// <summary>
    /// Structure serving as a source of the declaration of all the commands sent to the app from the menu and the toolbar
    /// </summary>
    public struct Command
    {
        /// <summary>
        /// Each value repeats its field name letter for letter, so a received string reads back to
        /// its field directly. A new entry should follow that pattern and stay unique, since two
        /// fields with equal text could not be told apart.
        /// </summary>
        public static readonly string START_RECORDING = "START_RECORDING";
        public static readonly string STOP_PLAYER = "STOP_PLAYER";
        public static readonly string TOGGLE_RECORDING = "TOGGLE_RECORDING";
        public static readonly string START_REPLAY = "START_REPLAY";
        public static readonly string DRAW_NEXT_FRAME = "DRAW_NEXT_FRAME";
        public static readonly string DRAW_PREV_FRAME = "DRAW_PREV_FRAME";
        /// <summary>
        /// Being static readonly rather than const, these strings cannot be switch case labels and
        /// must be compared with == or Equals, which is ordinal and case-sensitive.
        /// </summary>
        public static readonly string EXPORT_SESSION_AS_VIDEO = "EXPORT_SESSION_AS_VIDEO";
        public static readonly string DELETE_CURRENT_SESSION = "DELETE_CURRENT_SESSION";
        public static readonly string REBUILD_SESSION = "REBUILD_SESSION";
        public static readonly string SAVE_SESSION = "SAVE_SESSION";
        public static readonly string SAVE_SETTINGS_TO_CURRENT_DEVICE = "SAVE_SETTINGS_TO_CURRENT_DEVICE";
        public static readonly string THIN_OUT_SESSION = "THIN_OUT_SESSION";
        public static readonly string APPLY_TRANSFORMATION = "APPLY_TRANSFORMATION";
        public static readonly string AUTO_COLOR = "AUTO_COLOR";
        public static readonly string AUTO_COLOR_ACTIVE_MASK = "AUTO_COLOR_ACTIVE_MASK";
        public static readonly string AUTO_COLOR_RESET = "AUTO_COLOR_RESET";
        public static readonly string UPDATE_SETTINGS_PACK = "UPDATE_SETTINGS_PACK";
        /// <summary>
        /// Each TOGGLE_ name is a single command for both directions of its option, with no
        /// separate on and off entries.
        /// </summary>
        public static readonly string TOGGLE_DRAW_GRID = "TOGGLE_DRAW_GRID";
        public static readonly string TOGGLE_DRAW_PRESSURE_NUMBER = "TOGGLE_DRAW_PRESSURE_NUMBER";
        public static readonly string TOGGLE_DRAW_COG = "TOGGLE_DRAW_COG";
        public static readonly string TOGGLE_QUADRANTS = "TOGGLE_QUADRANTS";
        public static readonly string TOGGLE_CALIBRATION = "TOGGLE_CALIBRATION";
        public static readonly string TOGGLE_INTERPOLATION = "TOGGLE_INTERPOLATION";
        public static readonly string SHOW_PORT_SETTINGS = "SHOW_PORT_SETTINGS";
        public static readonly string SHOW_SESSION_BROWSER = "SHOW_SESSION_BROWSER";
        public static readonly string SHOW_DEVELOPER_SETTINGS = "SHOW_DEVELOPER_SETTINGS";
        public static readonly string SHOW_THRESHOLD_FORM = "SHOW_THRESHOLD_FORM";
        public static readonly string SHOW_SESSION_PROPERTY_GRID = "SHOW_SESSION_PROPERTY_GRID";
        public static readonly string SHOW_FORM = "SHOW_FORM";
        public static readonly string SHOW_SESSION_SETTINGS = "SHOW_SESSION_SETTINGS";
        public static readonly string SHOW_SESSION_INFO = "SHOW_SESSION_INFO";
        public static readonly string SHOW_FOLDERS_SETTINGS = "SHOW_FOLDERS_SETTINGS";
        public static readonly string TOGGLE_MASK_MANAGER = "TOGGLE_MASK_MANAGER";
        public static readonly string TOGGLE_PAINTER = "TOGGLE_PAINTER";
        public static readonly string TOGGLE_COLOR_KEY = "TOGGLE_COLOR_KEY";
        /// <summary>
        /// Unlike enum members, these fields have no numeric value or order, so their position in
        /// the list means nothing.
        /// </summary>
        public static readonly string SETUP_VIDEO_CAMERA = "SETUP_VIDEO_CAMERA";
        public static readonly string SYNC_MXD = "SYNC_MXD";
        public static readonly string MXD_LIST_CHANGED = "MXD_LIST_CHANGED";
    }
}

/*
 * List helpers for calibration frames keyed by CalibrationFrameType: replacing frames of given
 * types with new ones, finding the mask frame, and selecting frames by type sorted by Psi,
 * optionally as clones. Both Replace overloads filter into a fresh list first, so the list passed
 * in is not modified.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.App.Extensions;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;

namespace ZENREVEX.Application.AppCore.Extensions
{
    public static class CalibrationListExtension
    {
        /// <summary>
        /// Drops every frame whose Type is in excludeTypes, then appends newFrames; frames typed
        /// [A, B, A] with excludeTypes [A] and new frame C give [B, C].
        /// </summary>
        public static IList<ICalibrationFrame> Replace(this IList<ICalibrationFrame> allFrames,
            IList<CalibrationFrameType> excludeTypes, IList<ICalibrationFrame> newFrames)
        {
            allFrames = allFrames.Where(x => !excludeTypes.Contains(x.Type)).ToList();
            return allFrames.AddRange(newFrames);
        }

        /// <summary>
        /// Removes all frames of excludeType, not only the first one, then adds newFrame at the end
        /// of the new list.
        /// </summary>
        public static IList<ICalibrationFrame> Replace(this IList<ICalibrationFrame> allFrames,
            CalibrationFrameType excludeType, ICalibrationFrame newFrame)
        {
            allFrames = allFrames.Where(x => x.Type != excludeType).ToList();
            allFrames.Add(newFrame);
            return allFrames;
        }

        /// <summary>
        /// Wraps the first MaskData frame in a FrameMask and returns null when there is none, so
        /// callers must check for null.
        /// </summary>
        public static FrameMask GetActiveMask(this IList<ICalibrationFrame> allFrames)
        {
            var frameMask = allFrames.FirstOrDefault(x => x.Type == CalibrationFrameType.MaskData);
            if (frameMask == null)
            {
                return null;
            }

            return new FrameMask(frameMask);
        }

        /// <summary>
        /// The sequence is lazy and is evaluated only when enumerated, so later changes to
        /// allFrames show up in it.
        /// </summary>
        public static IEnumerable<ICalibrationFrame> Filter(this IList<ICalibrationFrame> allFrames,
            CalibrationFrameType type)
        {
            return allFrames.Where(x => x.Type == type).OrderBy(x => x.Psi);
        }

        /// <summary>
        /// Frames of all the listed types are merged into one Psi order rather than grouped by
        /// type.
        /// </summary>
        public static IEnumerable<ICalibrationFrame> Filter(this IList<ICalibrationFrame> allFrames,
            IList<CalibrationFrameType> types)
        {
            return allFrames.Where(x => types.Contains(x.Type)).OrderBy(x => x.Psi);
        }

        public static IList<ICalibrationFrame> FilterAndClone(this IList<ICalibrationFrame> allFrames,
            IList<CalibrationFrameType> types)
        {
            // Clones each selected frame so callers can change them without touching the
            // originals, and builds the list here, unlike Filter.
            return allFrames.Filter(types).Select(x => (ICalibrationFrame)x.Clone()).OrderBy(x => x.Psi).ToList();
        }
    }
}

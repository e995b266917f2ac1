// Stand-in for the device maker's SDK: lookups over frames and masks.
using System;

namespace BrisaVo.SDK.Models
{
    public static class FrameExtensions
    {
        /// <summary>
        /// Largest raw value where the mask is true; a null mask means the whole frame. 0 when no cell counts.
        /// </summary>
        public static ushort GetMax(this IDataFrame frame, FrameMask mask)
        {
            return find(frame, mask, Math.Max);
        }

        /// <summary>
        /// Smallest raw value where the mask is true; a null mask means the whole frame. 0 when no cell counts.
        /// </summary>
        public static ushort GetMin(this IDataFrame frame, FrameMask mask)
        {
            return find(frame, mask, Math.Min);
        }

        /// <summary>
        /// True when no cell is set; a missing mask is empty.
        /// </summary>
        public static bool isEmpty(this FrameMask mask)
        {
            return mask == null || Array.IndexOf(mask.GetArray(), true) < 0;
        }

        private static ushort find(IDataFrame frame, FrameMask mask, Func<ushort, ushort, ushort> pick)
        {
            var values = frame.GetArray();
            var cells = mask?.GetArray();
            ushort? result = null;
            for (var i = 0; i < values.Length; i++)
            {
                if (cells == null || cells[i])
                {
                    result = result.HasValue ? pick(result.Value, values[i]) : values[i];
                }
            }
            return result ?? 0;
        }
    }
}

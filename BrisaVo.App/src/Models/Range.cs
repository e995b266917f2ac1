/*
 * Inclusive integer range, for example of frame numbers. Emptiness is tracked by a flag that only
 * the constructor sets, so default(Range) is Empty.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace BrisaVo.App.Models
{
    public struct Range : IEquatable<Range>
    {
        public int From { get; set; }
        public int To { get; set; }
        public bool IsNotEmpty { get; }

        [DebuggerStepThrough]
        public Range(int from, int to)
        {
            From = from;
            To = to;
            IsNotEmpty = true;
        }

        public bool Equals(Range other)
        {
            // Ignores the emptiness flag, so Empty equals new Range(0, 0).
            return From == other.From && To == other.To;
        }

        public override string ToString()
        {
            if (IsNotEmpty)
            {
                return $"{From}-{To}";
            }
            return "Empty";
        }

        /// <summary>
        /// Both ends count: 3-7 gives 5.
        /// </summary>
        public int Count => IsNotEmpty ? To - From + 1 : 0;
        public bool IsEmpty => !IsNotEmpty;
        /// <summary>
        /// Does not check emptiness, so Empty.Has(0) is true.
        /// </summary>
        public bool Has(int frameNo) => frameNo >= From && frameNo <= To;

        public static Range Empty => default(Range);

        public static Range Join(IEnumerable<Range> ranges)
        {
            var rangesArr = ranges.Where(x => x.IsNotEmpty).ToArray();
            if (rangesArr.Length == 0)
                return Empty;
            if (rangesArr.Length == 1)
                return rangesArr[0];
            // Returns the covering span, gaps included: 1-3 and 8-9 join to 1-9.
            return new Range(rangesArr.Min(x => x.From), rangesArr.Max(x => x.To));
        }
    }
}

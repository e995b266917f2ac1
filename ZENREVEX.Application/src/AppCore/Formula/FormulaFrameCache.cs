/*
 * Stores computed formula results by frame number, padding the store so frames can be set out of
 * order. FormulaFrameCache keeps one formula frame per frame, holding a slice per mask. When asked
 * for a frame it lacks, it returns a shared default frame whose centre of gravity is (0,0). The
 * two generic caches keep plain values, either one list per mask or a single list, and throw
 * instead of falling back when read past what was set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrisaVo.App.Models;

namespace ZENREVEX.Application.AppCore.Formula
{
    /// <summary>
    /// Caches frame data of one frame per mask
    /// </summary>
    public class FormulaFrameCache
    {
        List<IFormulaFrame> _cache;
        private readonly IFormulaFrame _default;
        private readonly int _masksCount;

        public FormulaFrameCache(int masksCount)
        {
            _masksCount = masksCount;
            // The same default instance is returned for every missing frame, so all such callers
            // share it.
            _default = new FormulaFrame(masksCount) { Cog = new PointD(0, 0)};
            _cache = new List<IFormulaFrame>();
        }

        public IFormulaFrame Get( int frameNo)
        {
            // -1 and frame numbers at or past the cache size return the default frame.
            if(frameNo >= _cache.Count || frameNo == -1 || _cache.Count == 0)
            {
                return _default;
            }
            return _cache[frameNo];
        }
        /// <summary>
        /// Not valid for Cog formula
        /// </summary>
        /// <param name="frameNo"></param>
        /// <returns></returns>
        public IFormulaFrame GetByFrameNoOrLast(int frameNo)
        {
            if (frameNo >= _cache.Count || frameNo == -1 || _cache.Count == 0)
            {
                // Out-of-range requests fall back to the newest cached frame, so frame 20 with 10
                // cached returns frame 9; an empty cache returns the default.
                return _cache.LastOrDefault() ?? _default;
            }
            return _cache[frameNo];
        }

        public IEnumerable<IFormulaFrame> Get(Range range)
        {
            // The range is clamped to what is cached: 5..20 over 10 frames yields frames 5 to 9,
            // and an empty cache yields nothing.
            int from = Math.Max(0, range.From);
            int to = Math.Min(range.To, _cache.Count - 1);
            for (int i = from; i <= to; i++)
            {
                yield return _cache[i];
            }
        }

        public void Set( int frameNo, IFormulaFrame value)
        {
            // Gaps are filled with new empty frames: with 3 cached, Set(5, v) adds frames 3, 4 and
            // 5, then replaces frame 5 with v.
            while (_cache.Count <= frameNo)
            {
                _cache.Add(new FormulaFrame(_masksCount));
            }
            _cache[frameNo] = value;
        }

        public void Clear()
        {
            _cache.Clear();
        }

        public int GetMaxFrameNo()
        {
            // Returns -1 when nothing is cached.
            return _cache.Count - 1;
        }
    }

    /// <summary>
    /// Formula cache with one column per mask
    /// </summary>
    class FormulaMultiMaskCache<TValue>
    {
        List<TValue>[] _cache;

        public FormulaMultiMaskCache(int masksCount)
        {
            _cache = Enumerable.Range(0, masksCount)
                .Select(x => new List<TValue>())
                .ToArray();
        }

        public TValue Get(FormulaSpot spot)
        {
            // Reads are not padded, so a frame past what was set for that mask throws.
            return _cache[spot.MaskNo][spot.FrameNo];
        }

        public void Set(FormulaSpot spot, TValue value)
        {
            List<TValue> cache = _cache[spot.MaskNo];
            // Each mask's list grows on its own, padded with default(TValue), so masks can hold
            // different lengths.
            while (cache.Count <= spot.FrameNo)
            {
                cache.Add( default(TValue));
            }
            cache[spot.FrameNo] = value;
        }

        public IEnumerable<TValue> Get(Range range, int maskNo)
        {
            List<TValue> cache = _cache[maskNo];
            int from = Math.Max(0, range.From);
            int to = Math.Min(range.To, cache.Count - 1);
            for(int i=from; i <= to; i++)
            {
                yield return cache[i];
            }
        }        
    }

    /// <summary>
    /// Formula cache with one frame per mask
    /// </summary>
    class FormulaSingleMaskCache<TValue> 
    {
        List<TValue> _cache;

        public FormulaSingleMaskCache()
        {
            _cache = new List<TValue>();
        }

        public TValue Get(int frameNo)
        {
            return _cache[frameNo];
        }

        public TValue GetLast()
        {
            // Throws on an empty cache.
            return _cache.Last();
        }

        public IEnumerable<TValue> Get(Range range)
        {
            int from = Math.Max(0, range.From);
            int to = Math.Min(range.To, _cache.Count - 1);
            for(int i = from; i <= to; i++)
            {
                yield return _cache[i];
            }
        }
        
        public void Set(int frameNo, TValue value)
        {
            // Pads with default(TValue) up to frameNo before storing.
            while (_cache.Count <= frameNo)
            {
                _cache.Add( default(TValue));
            }
            _cache[frameNo] = value;
        }
    }

}

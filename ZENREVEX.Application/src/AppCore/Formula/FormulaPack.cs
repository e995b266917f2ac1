/*
 * Computes formula results for each frame of a session's visible data and caches them by frame
 * number. Init picks the data, numbers the active masks and builds a fixed list of calculators.
 * Calc then processes only frames not yet done, running every calculator in order on a fresh
 * FormulaFrame, and ReCalc starts again from frame 0. Init, ReCalc and the calculation loop share
 * one lock.
 */
using System.Collections.Generic;
using System.Linq;
using BrisaVo.App.Calibration;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.App.Sessions;
using BrisaVo.SDK.Models;
using ZENREVEX.Application.AppCore.Extensions;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.Formula
{
    internal class FormulaPack : IFormulaPack
    {
        private readonly object _lock = new object();
        private ISessionData _sessionData;
        /// <summary>
        /// Holds -1 when nothing has been calculated; otherwise it holds the highest frame number
        /// stored in the cache.
        /// </summary>
        private int _lastCalculatedFrameNo;
        private FormulaFrameCache _cache;
        private List<IFormula> _calculators;
        private ISession _session;

        public IList<DrawnMask> Masks { get; private set; }

        public BrisaVoDataUnits DataUnits { get; private set; }

        public void Init(ISession session)
        {
            lock (_lock)
            {
                InitSession(session);
            }
        }

        public void ReCalc()
        {
            lock (_lock)
            {
                InitSession(_session);
                _lastCalculatedFrameNo = -1;
                CalcImpl();
            }
        }

        public void Calc()
        {
            // This check runs outside the lock as a cheap early exit, and CalcImpl repeats it
            // under the lock. Init must already have set _sessionData.
            if (_lastCalculatedFrameNo >= _sessionData.FramesCount - 1)
            {
                return;
            }

            lock (_lock)
            {
                CalcImpl();
            }
        }

        private void InitSession(ISession session)
        {
            _session = session;

            // With a null session only an empty cache is installed; the previously set data, masks
            // and calculators stay as they were.
            ClearCache();
            if (session != null)
            {
                _sessionData = session.GetVisibleData();
                DataUnits = _sessionData.Units;

                // Mask numbers match slice indexes, because the cache and every FormulaFrame are
                // sized from the same mask count.
                var masks = InitMasks(session.Masks.GetActive());
                Masks = masks;
                _cache = new FormulaFrameCache(masks.Count);
                _calculators = InitCalculators(masks, session).ToList();
            }
            else
            {
                _cache = new FormulaFrameCache(0);
            }
        }

        private void CalcImpl()
        {
            if (_lastCalculatedFrameNo >= _sessionData.FramesCount - 1)
            {
                return;
            }

            var frameNo = _lastCalculatedFrameNo;
            // Works incrementally: with 10 frames and an earlier run up to frame 6, this computes
            // frames 7 to 9 and leaves the counter at 9.
            while (frameNo < _sessionData.FramesCount - 1)
            {
                frameNo++;
                IDataFrame rawFrame = _sessionData.GetFrame(frameNo);
                var target = new FormulaCalcTarget
                {
                    Frame = rawFrame,
                    FormulaFrame = new FormulaFrame(Masks.Count)
                };

                // Order matters: WeightFormula reads TotalPressures from the slices, so it runs
                // after the calculators listed before it in InitCalculators.
                foreach (var calculator in _calculators)
                {
                    calculator.Calc(target);
                }

                _cache.Set(frameNo, target.FormulaFrame);
            }

            _lastCalculatedFrameNo = frameNo;
        }

        public IFormulaFrame Get(int frameNo)
        {
            // Reads go straight to the cache without taking the lock.
            return _cache.Get(frameNo);
        }

        public IFormulaFrame GetByFrameNoOrLast(int frameNo)
        {
            return _cache.GetByFrameNoOrLast(frameNo);
        }

        public int GetMaxFrameNo()
        {
            return _cache.GetMaxFrameNo();
        }

        public IEnumerable<IFormulaFrame> Get(Range range)
        {
            return _cache.Get(range);
        }

        private IList<DrawnMask> InitMasks(IList<DrawnMask> masks)
        {
            for (var i = 0; i < masks.Count; i++)
            {
                // Sets each mask's No to its list position, which changes the DrawnMask objects
                // passed in.
                masks[i].No = i;
            }

            return masks;
        }

        private void ClearCache()
        {
            _lastCalculatedFrameNo = -1;
            _cache?.Clear();
        }

        private IEnumerable<IFormula> InitCalculators(IList<DrawnMask> masks, ISession session)
        {
            // Calibration data gets a calibration time formula and other sessions get a session
            // time formula; the check uses session.Data.
            if (session.Data is CalibrationSessionData)
            {
                yield return new CalibrationTimeFormula();
            }
            else
            {
                yield return new SessionTimeFormula();
            }

            yield return new CogFormula(masks);
            yield return new TotalPressureFormula(masks);
            yield return new WeightFormula(session.Device);
            yield return new DispersionIndexFormula();
        }
    }
}

/*
 * Formula engine for a session: Init binds the session, Calc and ReCalc compute, and frames are
 * read by number, by range, or as the nearest or last one.
 */
using System.Collections.Generic;
using BrisaVo.App.Masks;
using BrisaVo.App.Models;
using BrisaVo.SDK.Models;
using ZENREVEX.Application.AppCore.Sessions;

namespace ZENREVEX.Application.AppCore.Formula
{
    public interface IFormulaPack
    {
        void Init(ISession session);
        void Calc();
        void ReCalc();
        IList<DrawnMask> Masks { get; }
        BrisaVoDataUnits DataUnits { get; }

        IFormulaFrame Get(int frameNo);

        IFormulaFrame GetByFrameNoOrLast(int frameNo);

        IEnumerable<IFormulaFrame> Get(Range range);

        int GetMaxFrameNo();
    }
}

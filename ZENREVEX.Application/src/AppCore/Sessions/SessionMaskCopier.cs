/*
 * Copies user-drawn masks into a session's data. It skips reserved names and names the target
 * already has, and intersects each copy with the device calibration's active mask when one is set.
 */
using BrisaVo.App.Masks;
using BrisaVo.App.Sessions;
using System.Linq;

namespace ZENREVEX.Application.AppCore.Sessions
{
    public class SessionMaskCopier
    {
        public void Copy(ISession fromSession, ISession toSession)
        {
            Copy(fromSession?.Data?.Selections, toSession.Data);
        }

        public void Copy(DrawnMaskCollection fromMasks, ISessionData data)
        { 
            var toMasks = data.Selections;
            // Nothing is copied when the source is null, holds fewer than two masks, or has a
            // first mask whose size differs from the target's first mask; the target must already
            // hold at least one mask.
            if (fromMasks is null || fromMasks.Count < 2 || fromMasks[0].Size != toMasks[0].Size)
            {
                return;
            }
             
            var calMask = data.Device.Settings.Cal?.ActiveMask;

            foreach (var mask in fromMasks)
            {
                if (DrawnMask.IsNameReserved(mask.Name) || toMasks.Masks.Any(x => x.Name.Equals(mask.Name)))
                {
                    continue;
                }
                var other = new DrawnMask(mask);
                if (calMask != null)
                {
                    other.And(calMask);
                }
                toMasks.Add(other);
            }
        }
    }
}

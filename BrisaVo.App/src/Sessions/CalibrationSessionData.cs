/*
 * Presents a sensor calibration as an unnamed session in original units. Its frames are added in
 * ascending Psi order. The active mask and then the heal mask are appended to Selections, each
 * only if present. The frame size is taken from the first frame, or else from the active mask.
 */
using System.Drawing;
using System.Linq;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Calibration;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;

namespace BrisaVo.App.Sessions
{
    /// <summary>
    /// A sensor calibration seen as a session: its frames in Psi order, its active and heal masks as
    /// selections.
    /// </summary>
    [SerializationGuid("12521460-9521-49F8-A7B9-3689B0C8B448")]
    [SerializationVersion(1)]
    public class CalibrationSessionData : SessionData
    {
        public CalibrationSessionData(ISensorCalibration calibration)
            : base(GetSize(calibration), "", BrisaVoDataUnits.Original)
        {
            Cal = calibration;
            foreach (var frame in calibration.Frames.OrderBy(x => x.Psi))
            {
                AddFrame(frame);
            }
            // Active is added before heal, so when both exist the heal mask gets the higher No.
            AddMask(calibration.ActiveMask, DrawnMask.ACTIVE_MASK, Color.Green);
            AddMask(calibration.HealMask, DrawnMask.HEAL_MASK, Color.Brown);
        }

        /// <summary>
        /// Only the base state is read back, so Cal is null on a deserialized instance.
        /// </summary>
        protected CalibrationSessionData(MxSerializationInfo info) : base(info)
        {
        }

        public ISensorCalibration Cal { get; }

        private void AddMask(FrameMask mask, string name, Color color)
        {
            if (mask != null)
            {
                // No is set to the mask count before the add.
                Selections.Add(new DrawnMask(mask, color, name) { No = Selections.Count });
            }
        }

        private static Size GetSize(ISensorCalibration calibration)
        {
            var frame = calibration.Frames.FirstOrDefault();
            // With no frames and no active mask, the size is Size.Empty.
            return frame != null ? new Size(frame.Width, frame.Height) : calibration.ActiveMask?.Size ?? Size.Empty;
        }
    }
}

// Stand-in for the device maker's SDK: a sensor calibration as delimited text: a parameter line, a
// blank line, a header ("Name", "Psi" and one column per sensel), then one row per mask (1 or 0 per
// sensel) and one per calibration frame (its type, pressure and raw values).
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Tools.Csv;

namespace BrisaVo.SDK.Calibration.Serializers.SensorCalibrations
{
    public class SensorCalibrationCsvSerializer
    {
        private readonly CsvWriter _writer;
        private readonly IFrameCsvSerializer _frameSerializer;

        public SensorCalibrationCsvSerializer(ICsvParser parser)
        {
            _writer = new CsvWriter(parser.Delimiter);
            _frameSerializer = SdkServiceLocator.FrameCsvSerializerFactory().Create(parser.Delimiter);
        }

        public IEnumerable<string> Serialize(ISensorCalibration calibration)
        {
            var masks = new[] { ("ActiveMask", calibration.ActiveMask), ("HealMask", calibration.HealMask) }
                .Where(x => x.Item2 != null).ToList();
            var first = calibration.Frames.FirstOrDefault();
            var size = masks.Count > 0 ? masks[0].Item2.Size
                : first != null ? new Size(first.Width, first.Height) : Size.Empty;
            if (size.IsEmpty)
            {
                yield break;
            }

            yield return _writer.Combine("FileType=SensorCalibration", $"Width={size.Width}", $"Height={size.Height}");
            yield return "";
            yield return _writer.Combine("Name", "Psi", _frameSerializer.GetMatrixHeader(new FrameMask(size)));
            foreach (var (name, mask) in masks)
            {
                yield return _writer.Combine(name, "", _writer.Combine(mask.GetArray().Select(x => x ? 1 : 0)));
            }
            foreach (var frame in calibration.Frames)
            {
                yield return _writer.Combine(frame.Type.ToString(), frame.Psi.ToString(CultureInfo.InvariantCulture),
                    _frameSerializer.Serialize(frame, null, false));
            }
        }
    }
}

// Stand-in for the device maker's SDK: a frame as one delimited row of its sensel values.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Tools.Csv
{
    public class FrameCsvSerializer : IFrameCsvSerializer
    {
        private readonly char _delimiter;
        private readonly CsvWriter _writer;

        public FrameCsvSerializer(char delimiter)
        {
            _delimiter = delimiter;
            _writer = new CsvWriter(delimiter);
        }

        public string GetMatrixHeader(FrameMask mask)
        {
            return header(mask.Width, mask.Height, null);
        }

        public string GetHeader(IDataFrame frame, FrameMask selection)
        {
            return header(frame.Width, frame.Height, selection);
        }

        public string Serialize(IDataFrame frame, FrameMask selection, bool scaled)
        {
            var values = frame.GetArray();
            return _writer.Combine(cells(frame.Width, frame.Height, selection).Select(i => values[i]));
        }

        public Frame Deserialize(string line, int height, int width)
        {
            if (string.IsNullOrEmpty(line))
            {
                return null;
            }
            var fields = line.Split(_delimiter);
            var start = fields.Length - height * width;
            var milliseconds = 0.0;
            if (start > 0)
            {
                double.TryParse(fields[start - 1], NumberStyles.Float, CultureInfo.InvariantCulture, out milliseconds);
            }
            var frame = new Frame(new Size(width, height), DateTime.Today.AddMilliseconds(milliseconds), 0);
            var data = frame.GetArray();
            for (var i = 0; i < data.Length; i++)
            {
                data[i] = (ushort)Math.Round(double.Parse(fields[start + i], NumberStyles.Float, CultureInfo.InvariantCulture));
            }
            return frame;
        }

        private string header(int width, int height, FrameMask selection)
        {
            return _writer.Combine(cells(width, height, selection).Select(i => $"[{i % width + 1}:{i / width + 1}]"));
        }

        private static IEnumerable<int> cells(int width, int height, FrameMask selection)
        {
            var selected = selection?.GetArray();
            return Enumerable.Range(0, width * height).Where(i => selected == null || selected[i]);
        }
    }
}

/*
 * Writes a list of drawn masks to a delimited text file and reads it back. The file opens with one
 * line of key=value parameters (type, version, width, height and date), then a blank line. Next
 * comes a header naming the name, active, shaded and colour columns, followed by the matrix
 * header. Each further line holds one mask's metadata and its cells as 0 or 1 in row-major order.
 * Width and Height come from the first mask, and every mask is read back at that size.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using BrisaVo.App.Extensions;
using BrisaVo.App.Masks;
using BrisaVo.SDK.Api;
using BrisaVo.SDK.Exceptions;
using BrisaVo.SDK.Models;
using BrisaVo.SDK.Serialization;
using BrisaVo.SDK.Tools;
using BrisaVo.SDK.Tools.Csv;

namespace BrisaVo.App.Serialization
{
    public class  CustomMaskSerializer
    {
        // File
        const string CURRENT_TYPE = "CustomMask";
        const string PARAMETER_SPLITTER = "=";
        // Header
        const string PARAMETER_WIDTH = "Width";
        const string PARAMETER_HEIGHT = "Height";
        private const string PARAMETER_FILE_TYPE = "FileType";

        private readonly IFrameCsvSerializer _frameSerializer;
        private readonly CsvWriter _csvWriter;
        private readonly ICsvParser _csvParser;
        private readonly IList<ICsvColumn<DrawnMask>> _csvColumns;

        public CustomMaskSerializer()
        {
            // The writer and the frame serializer use the parser's delimiter, so written lines
            // split the same way when read.
            _csvParser = SdkServiceLocator.CsvParser();
            _csvWriter = new CsvWriter(_csvParser.Delimiter);
            _frameSerializer = SdkServiceLocator.FrameCsvSerializerFactory().Create(_csvParser.Delimiter);

            // This list sets the order of the metadata fields in both the header and each body
            // line.
            _csvColumns = new List<ICsvColumn<DrawnMask>>
            {
                new CsvColumn<DrawnMask>(x => x.Name),
                new CsvColumn<DrawnMask>(x => x.Active),
                new CsvColumn<DrawnMask>(x => x.Shaded),
                new CsvColumn<DrawnMask>(x => x.Color)
            };
        }

        public void SerializeAndSave(List<DrawnMask> masks, string fileName)
        {
            // A StreamWriter opened on a path replaces any existing file.
            using(var sw = new StreamWriter(fileName))
            {
                foreach(var item in Serialize(masks))
                {
                    sw.WriteLine(item);
                }
            }
        }

        public IEnumerable<string> Serialize(IList<DrawnMask> masks )
        {
            // An empty list produces no lines at all, not even a header.
            if (masks.IsEmpty())
            {
                yield break;
            }

            foreach (var line in WriteFileHeader(masks.First()))
            {
                yield return line;
            }

            foreach (var item in masks)
            {
                yield return Serialize(item);
            }
        }

        string WriteBodyHeader(DrawnMask mask)
        {
            var result = _csvWriter.Combine(_csvColumns.Select(x => x.Name));
            result = _csvWriter.Combine(result, _frameSerializer.GetMatrixHeader(mask));
            return result;
        }

        IEnumerable<string> WriteFileHeader(DrawnMask mask)
        {
            var parameters = getParametersFromMask(mask);
            // The parameters share one line, such as FileType=CustomMask followed by the others
            // and joined by the delimiter; the empty line after it is the blank separator.
            yield return _csvWriter.Combine(parameters.Select(x=> x.Key+ PARAMETER_SPLITTER + x.Value ));
            yield return "";
            yield return WriteBodyHeader(mask);
        }

        private Dictionary<string, string> getParametersFromMask(DrawnMask mask)
        {
            // The invariant culture keeps the date format independent of the machine's locale;
            // reading uses only FileType, Width and Height.
            return new Dictionary<string, string>
            {
                { PARAMETER_FILE_TYPE, CURRENT_TYPE},
                { "Version", "1.0" },
                { PARAMETER_WIDTH, mask.Width.ToString() },
                { PARAMETER_HEIGHT, mask.Height.ToString() },
                {
                    "SerializeDate",
                    DateTime.Now.ToString(CultureInfo.InvariantCulture)
                },
            };
        }

        string Serialize(DrawnMask mask)
        {
            var body = _csvWriter.Combine(_csvColumns.Select(x => x.Get(mask)));
            var matrixBody = _csvWriter.Combine(getMatrixBody(mask));

            return _csvWriter.Combine(body, matrixBody);
        }

        IEnumerable<int> getMatrixBody(IFrame<bool> frame)
        {
            for (var y = 0; y < frame.Height; y++)
            {
                for (var x = 0; x < frame.Width; x++)
                {
                    // Example: a 2x2 mask with only cell (1,0) set writes 0,1,0,0.
                    yield return frame.Get(x, y) ? 1 : 0;
                }
            }
        }

        Dictionary<string, string> ReadParameters(string line)
        {
            // ToDictionary throws ArgumentException if a key appears twice on the line.
            return
                _csvParser.Parse(line)
                .Select(parseParameter)
                .ToDictionary(x => x.Key, x => x.Value);
        }

        private KeyValuePair<string, string> parseParameter(string field)
        {
            // Splits on '=' and drops empty parts, so "Width=" fails the length check and throws,
            // and only the text up to a second '=' is kept as the value.
            var parameter = field.Split(new[] { PARAMETER_SPLITTER }, StringSplitOptions.RemoveEmptyEntries);
            if (parameter.Length < 2)
            {
                throw MexException.User("Incorrect file format.");
            }
            return new KeyValuePair<string, string>(parameter[0], parameter[1]);
        }

        public List<DrawnMask> LoadAndDeserialize(string fileName)
        {
            using(var sr = new StreamReader(fileName))
            {
                var fileEnumerable = new FileEnumerable(sr);
                // ToList runs the lazy reader before the using block disposes the stream.
                return Deserialize(fileEnumerable).ToList();
            }
        }

        public IEnumerable<DrawnMask> Deserialize(IEnumerable<string> sources)
        {
            using(var enumerator = sources.GetEnumerator())
            {
                if (!enumerator.MoveNext())
                {
                    yield break;
                }
                var parameters = ReadParameters(enumerator.Current);
                if (!parameters.ContainsKey(PARAMETER_FILE_TYPE) || parameters[PARAMETER_FILE_TYPE] != CURRENT_TYPE)
                {
                    throw MexException.User("Incorrect file format.");
                }
                // A missing Width or Height key throws KeyNotFoundException; non-integer text
                // throws FormatException.
                var frameSize = new Size(int.Parse(parameters[PARAMETER_WIDTH]), int.Parse(parameters[PARAMETER_HEIGHT]));
                // Skips the blank separator line; the next call lands on the body header.
                enumerator.MoveNext();

                enumerator.MoveNext();
                var headers = _csvParser.Parse(enumerator.Current);
                // The matrix starts at the first header field wrapped in square brackets.
                var indexOfMatrix = headers.FindIndex(x => x.StartsWith("[") && x.EndsWith("]"));
                foreach (var csvColumn in _csvColumns)
                {
                    // Each column gets the header row before any body line is parsed.
                    csvColumn.FindColumnByName(headers);
                }

                // Body lines are read lazily, so format errors surface during enumeration.
                while (enumerator.MoveNext())
                {
                    yield return Deserialize(enumerator.Current, frameSize, indexOfMatrix);
                }
            }
        }

        DrawnMask Deserialize(string source, Size size, int indexOfMatrix)
        {
            var fields = _csvParser.Parse(source);

            // The colour and name given here are replaced by the column values read from fields.
            var result = new DrawnMask(size, Color.White, "");
            foreach (var csvColumn in _csvColumns)
            {
                csvColumn.Update(result, fields);
            }
            for (var y = 0; y < result.Height; y++)
            {
                for (var x = 0; x < result.Width; x++)
                {
                    // Example: width 3 and matrix start 4 put cell (1,2) at field 4+2*3+1 = 11.
                    var index = indexOfMatrix + y * result.Width + x;
                    var cellState = int.Parse(fields[index]);
                    // Any value of 1 or more sets the cell; 0 or less clears it.
                    result.Set(x, y, cellState >= 1 ? true : false);
                }
            }
            return result;
        }
    }
}

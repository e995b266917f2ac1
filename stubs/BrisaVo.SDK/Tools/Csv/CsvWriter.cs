// Stand-in for the device maker's SDK: joins fields with the delimiter. Fields are joined as they are,
// so that already joined parts can be joined again.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace BrisaVo.SDK.Tools.Csv
{
    public class CsvWriter
    {
        private readonly string _delimiter;

        public CsvWriter(char delimiter)
        {
            _delimiter = delimiter.ToString();
        }

        public string Combine(params string[] fields)
        {
            return string.Join(_delimiter, fields);
        }

        public string Combine<T>(IEnumerable<T> fields)
        {
            return string.Join(_delimiter, fields.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture)));
        }
    }
}

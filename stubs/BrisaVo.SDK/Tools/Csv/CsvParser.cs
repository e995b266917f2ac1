// Stand-in for the device maker's SDK: splits a comma-delimited line into its fields (CsvWriter quotes
// nothing, so neither does this).
using System.Collections.Generic;

namespace BrisaVo.SDK.Tools.Csv
{
    public class CsvParser : ICsvParser
    {
        public char Delimiter => ',';

        public List<string> Parse(string line)
        {
            return new List<string>(line.Split(Delimiter));
        }
    }
}

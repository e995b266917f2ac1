// Stand-in for the device maker's SDK: splits a comma-delimited line into its fields; a field in double
// quotes may hold the delimiter, and "" inside it stands for one quote.
using System.Collections.Generic;
using System.Text;

namespace BrisaVo.SDK.Tools.Csv
{
    public class CsvParser : ICsvParser
    {
        public char Delimiter => ',';

        public List<string> Parse(string line)
        {
            var result = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (c == '"' && quoted && i + 1 < line.Length && line[i + 1] == '"')
                {
                    field.Append(c);
                    i++;
                }
                else if (c == '"')
                {
                    quoted = !quoted;
                }
                else if (c == Delimiter && !quoted)
                {
                    result.Add(field.ToString());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }
            result.Add(field.ToString());
            return result;
        }
    }
}

// Stand-in for the device maker's SDK: splits a delimited line into its fields.
using System.Collections.Generic;

namespace BrisaVo.SDK.Tools.Csv
{
    public interface ICsvParser
    {
        char Delimiter { get; }
        List<string> Parse(string line);
    }
}

// Stand-in for the device maker's SDK: a frame as one delimited row of its sensel values.
using BrisaVo.SDK.Models;

namespace BrisaVo.SDK.Tools.Csv
{
    public interface IFrameCsvSerializer
    {
        /// <summary>
        /// One "[x:y]" column per cell of the mask, row by row.
        /// </summary>
        string GetMatrixHeader(FrameMask mask);

        /// <summary>
        /// The columns Serialize writes for frames like this one; a null selection means every sensel.
        /// </summary>
        string GetHeader(IDataFrame frame, FrameMask selection);

        /// <summary>
        /// The raw values of the selected sensels, row by row; the callers pass false for scaled, and it is not read.
        /// </summary>
        string Serialize(IDataFrame frame, FrameMask selection, bool scaled);

        /// <summary>
        /// A frame from the last height * width fields of the line; the field before them, when it is a
        /// number, is the time in milliseconds from the first frame. Null at the end of the input (null or
        /// empty line).
        /// </summary>
        Frame Deserialize(string line, int height, int width);
    }
}

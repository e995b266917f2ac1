// Stand-in for the device maker's SDK: what is known of a frame without its values.
using System;

namespace BrisaVo.SDK.Models
{
    public interface IDataFrameInfo
    {
        DateTime TimeStamp { get; }
    }
}

// Stand-in for the device maker's SDK: frames or masks whose sizes don't fit together.
namespace BrisaVo.SDK.Exceptions
{
    public class MxWrongFrameSizeException : MexException
    {
        public MxWrongFrameSizeException(string message) : base(message)
        {
        }
    }
}

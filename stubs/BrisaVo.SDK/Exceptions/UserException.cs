// Stand-in for the device maker's SDK: an error whose message is meant for the user.
namespace BrisaVo.SDK.Exceptions
{
    public class UserException : MexException
    {
        public UserException(string message) : base(message)
        {
        }
    }
}

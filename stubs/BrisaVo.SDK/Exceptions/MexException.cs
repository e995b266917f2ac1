// Stand-in for the device maker's SDK: the base of its errors.
using System;

namespace BrisaVo.SDK.Exceptions
{
    public class MexException : Exception
    {
        public MexException(string message) : base(message)
        {
        }

        /// <summary>
        /// An error whose message is meant for the user.
        /// </summary>
        public static UserException User(string message)
        {
            return new UserException(message);
        }
    }
}

/*
 * A plain Exception subclass that only passes its message to the base constructor.
 */
using System;

namespace ZENREVEX.Application.AppCore.Exceptions
{
    public class ValException : Exception
    {
        public ValException(string message) : base(message)
        {
        }
    }
}

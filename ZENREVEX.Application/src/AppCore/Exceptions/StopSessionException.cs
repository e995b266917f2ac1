/*
 * An MexException subclass whose parameterless constructor always sets the message "Successful
 * stop".
 */
using BrisaVo.SDK.Exceptions;

namespace ZENREVEX.Application.AppCore.Exceptions
{
    public class StopSessionException : MexException
    {
        public StopSessionException() : base("Successful stop")
        {
        }
    }
}

/*
 * An exception type that adds nothing to Exception.
 */
using System;

namespace ZENREVEX.Application.AppCore.Exceptions
{
    public class StopException : Exception
    {
    }
}

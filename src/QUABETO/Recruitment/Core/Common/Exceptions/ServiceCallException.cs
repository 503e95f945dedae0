/*
 * A call to the server that answered with an error; the message is the server's.
 */
using System;

namespace QUABETO.Recruitment.Core.Common.Exceptions
{
    public class ServiceCallException : Exception
    {
        public ServiceCallException(string message) : base(message)
        {
        }
    }
}

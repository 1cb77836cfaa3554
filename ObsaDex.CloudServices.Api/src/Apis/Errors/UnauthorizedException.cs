/*
 * Defines the exception that LibraryApi and ProfileApi throw, built from the response's error
 * string, when a call is refused. Its four constructors follow the usual exception pattern,
 * including the protected one for serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Errors
{
    /// <summary>
    /// Thrown when the service answers 401 Unauthorized to a call.
    /// </summary>
    [Serializable]
    public class UnauthorizedException : Exception
    {
        public UnauthorizedException()
        {
        }

        public UnauthorizedException(string message)
            : base(message)
        {
        }

        public UnauthorizedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected UnauthorizedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

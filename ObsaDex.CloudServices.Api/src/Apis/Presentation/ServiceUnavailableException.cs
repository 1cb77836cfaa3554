/*
 * Derives from PresentApiException, so handlers for that base type also catch these failures. The
 * four constructors follow the usual exception pattern: no arguments, a message, a message with an
 * inner exception, and the protected serialization form.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    /// <summary>
    /// Thrown when a request fails in transport, before the service answers.
    /// </summary>
    [Serializable]
    public class ServiceUnavailableException : PresentApiException
    {
        public ServiceUnavailableException()
        {
        }

        public ServiceUnavailableException(string message)
            : base(message)
        {
        }

        public ServiceUnavailableException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected ServiceUnavailableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

/*
 * Defines the exception raised when a user may not use the presentation service, with constructors
 * for no message, a message, a message with a cause, and serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
    /// <summary>
    /// Thrown when the user may not use the presentation service.
    /// </summary>
    [Serializable]
    public class PresentationUserUnauthorizedException : Exception
    {
        public PresentationUserUnauthorizedException()
        {
        }

        public PresentationUserUnauthorizedException(string message)
            : base(message)
        {
        }

        public PresentationUserUnauthorizedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Used when the exception is deserialized, together with the Serializable attribute.
        /// </summary>
        protected PresentationUserUnauthorizedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

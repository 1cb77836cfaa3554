/*
 * Defines the exception raised when a user's credentials are refused, with constructors for no
 * message, a message, a message with a cause, and serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
    /// <summary>
    /// Thrown when the user's credentials are refused.
    /// </summary>
    [Serializable]
    public class PresentationUserInvalidCredentials : Exception
    {
        public PresentationUserInvalidCredentials()
        {
        }

        public PresentationUserInvalidCredentials(string message)
            : base(message)
        {
        }

        public PresentationUserInvalidCredentials(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; it is needed alongside the Serializable
        /// attribute.
        /// </summary>
        protected PresentationUserInvalidCredentials(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

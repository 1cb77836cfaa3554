/*
 * Defines the exception raised when a new presentation's share cannot be created, with
 * constructors for no message, a message, a message with a cause, and serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
    /// <summary>
    /// Thrown when the share behind a new presentation cannot be created.
    /// </summary>
    [Serializable]
    public class CreatePresentationFailedException : Exception
    {
        public CreatePresentationFailedException()
        {
        }

        public CreatePresentationFailedException(string message)
            : base(message)
        {
        }

        public CreatePresentationFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data; it is required for the Serializable
        /// attribute to work.
        /// </summary>
        protected CreatePresentationFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

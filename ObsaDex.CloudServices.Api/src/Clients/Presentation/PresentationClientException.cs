/*
 * Defines the general exception for presentation client failures, with constructors for no
 * message, a message, a message with a cause, and serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
    /// <summary>
    /// Thrown for presentation client failures that have no more specific type.
    /// </summary>
    [Serializable]
    public class PresentationClientException : Exception
    {
        public PresentationClientException()
        {
        }

        public PresentationClientException(string message)
            : base(message)
        {
        }

        public PresentationClientException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Used when the exception is deserialized; it pairs with the Serializable attribute.
        /// </summary>
        protected PresentationClientException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

/*
 * Defines the exception raised when the presentation service cannot be reached, with constructors
 * for no message, a message, a message with a cause, and serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
    /// <summary>
    /// Thrown when the presentation service cannot be reached.
    /// </summary>
    [Serializable]
    public class PresentationServiceUnavailableException : Exception
    {
        public PresentationServiceUnavailableException()
        {
        }

        public PresentationServiceUnavailableException(string message)
            : base(message)
        {
        }

        public PresentationServiceUnavailableException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets the exception be rebuilt from serialized data, as the Serializable attribute
        /// requires.
        /// </summary>
        protected PresentationServiceUnavailableException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

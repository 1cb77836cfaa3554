/*
 * Defines the exception raised when a user's profile cannot be read, with the usual constructors
 * for no message, a message, a message with a cause, and serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Profile
{
    /// <summary>
    /// Thrown when a user's profile cannot be read.
    /// </summary>
    [Serializable]
    public class ProfileApiException : Exception
    {
        public ProfileApiException()
        {
        }

        public ProfileApiException(string message)
            : base(message)
        {
        }

        public ProfileApiException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a serializer rebuild the exception from stored data; it works together with the
        /// Serializable attribute.
        /// </summary>
        protected ProfileApiException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

/*
 * Declares a serializable exception that adds no state of its own; each of its four constructors
 * hands its arguments to Exception unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    /// <summary>
    /// Thrown when a response body cannot be turned into the expected type.
    /// </summary>
    [Serializable]
    public class DeserializationFailureException : Exception
    {
        public DeserializationFailureException() { }

        public DeserializationFailureException(string message) : base(message) { }

        public DeserializationFailureException(string message,
                                               Exception inner) : base(message, inner) { }

        /// <summary>
        /// Runs when a serialized instance is read back; since no fields are added here, the base
        /// constructor restores everything.
        /// </summary>
        protected DeserializationFailureException(SerializationInfo info,
                                                  StreamingContext context)
            : base(info, context) { }
    }
}

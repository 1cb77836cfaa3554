/*
 * Declares a serializable exception with no state of its own; its four constructors pass their
 * arguments to Exception unchanged.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.OAuth
{
    /// <summary>
    /// Base of the errors the token server reports for a token request.
    /// </summary>
    [Serializable]
    public class AccessTokenRequestFailedException : Exception
    {
        public AccessTokenRequestFailedException()
        {
        }

        public AccessTokenRequestFailedException(string message)
            : base(message)
        {
        }

        public AccessTokenRequestFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Lets a serialized instance be read back; the base constructor restores all state, as
        /// none is added here.
        /// </summary>
        protected AccessTokenRequestFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

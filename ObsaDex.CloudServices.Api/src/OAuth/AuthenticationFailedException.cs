/*
 * Exception raised when the STS rejects a user's username or password. It has the usual four
 * exception constructors, including the serialization constructor that [Serializable] needs for
 * deserialising.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.OAuth
{
    [Serializable]
    public class AuthenticationFailedException : AccessTokenRequestFailedException
    {
        public AuthenticationFailedException()
        {
        }

        public AuthenticationFailedException(string message)
            : base(message)
        {
        }

        public AuthenticationFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected AuthenticationFailedException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {
        }
    }
}

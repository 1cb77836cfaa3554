/*
 * Exception for an invalid_request error whose detail is invalid_scope. It shares the
 * AccessTokenRequestFailedException base, so callers can catch every token request failure
 * together.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.OAuth
{
    [Serializable]
    public class InvalidScopeException : AccessTokenRequestFailedException
    {
        public InvalidScopeException()
        {

        }

        public InvalidScopeException(string message) : base(message)
        {

        }

        public InvalidScopeException(string message, Exception inner) : base(message, inner)
        {

        }

        protected InvalidScopeException(
            SerializationInfo info, 
            StreamingContext context)
            : base(info, context)
        {

        }
    }
}

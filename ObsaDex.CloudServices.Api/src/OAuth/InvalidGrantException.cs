/*
 * Exception for an STS invalid_grant error code in a token response. Like the other token request
 * failures, it derives from AccessTokenRequestFailedException and has the usual four constructors.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.OAuth
{
    [Serializable]
    public class InvalidGrantException : AccessTokenRequestFailedException
    {
        public InvalidGrantException()
        {

        }

        public InvalidGrantException(string message) : base(message)
        {

        }

        public InvalidGrantException(string message, Exception inner) : base(message, inner)
        {

        }

        protected InvalidGrantException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {

        }
    }
}

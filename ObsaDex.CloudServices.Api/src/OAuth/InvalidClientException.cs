/*
 * Exception for an STS invalid_client error, where the client id or secret was refused. It has the
 * usual four constructors, including the one used for deserialization.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.OAuth
{
    [Serializable]
    public class InvalidClientException : AccessTokenRequestFailedException
    {
        public InvalidClientException()
        {

        }

        public InvalidClientException(string message) : base(message)
        {

        }

        public InvalidClientException(string message, Exception inner) : base(message, inner)
        {

        }

        protected InvalidClientException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context)
        {

        }
    }
}

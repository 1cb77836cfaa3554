/*
 * Serializable exception for share deletion failures. Its four constructors forward unchanged to
 * Exception, including the protected one used when deserializing.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    [Serializable]
    public class DeleteShareException : Exception
    {
        public DeleteShareException()
        {
        }

        public DeleteShareException(string message) : base(message)
        {
        }

        public DeleteShareException(string message, Exception inner) : base(message, inner)
        {
        }

        protected DeleteShareException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * Serializable exception for presentation deletion failures, offering the standard empty, message,
 * message-plus-inner and deserialization constructors, each only forwarding to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    [Serializable]
    public class DeletePresentationException : Exception
    {
        public DeletePresentationException()
        {
        }

        public DeletePresentationException(string message) : base(message)
        {
        }

        public DeletePresentationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected DeletePresentationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

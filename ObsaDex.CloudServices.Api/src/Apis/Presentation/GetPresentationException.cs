/*
 * Serializable exception for failures getting a presentation. Every constructor simply passes its
 * arguments to the matching Exception constructor, including the protected serialization one.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    [Serializable]
    public class GetPresentationException : Exception
    {
        public GetPresentationException()
        {
        }

        public GetPresentationException(string message) : base(message)
        {
        }

        public GetPresentationException(string message, Exception inner) : base(message, inner)
        {
        }

        protected GetPresentationException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

/*
 * Base exception for the presentation API calls, thrown by the account, entitlements and instance
 * clients for failed requests. EntityNotFoundException derives from it, so catching
 * PresentApiException also catches it. Both types keep the standard four constructors, including
 * the serialization one.
 */
namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class PresentApiException : Exception
    {
        public PresentApiException() {}
        public PresentApiException(string message) : base(message) {}
        public PresentApiException(string message, Exception inner) : base(message, inner) {}
        protected PresentApiException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }

    [Serializable]
    public class EntityNotFoundException : PresentApiException
    {
        public EntityNotFoundException() {}
        public EntityNotFoundException(string message) : base(message) {}
        public EntityNotFoundException(string message, Exception inner) : base(message, inner) {}
        protected EntityNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}
    }
}

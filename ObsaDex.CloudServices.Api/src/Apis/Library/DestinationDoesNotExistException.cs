/*
 * Derives from LibraryApiException, so a handler that catches that base type also catches this
 * one. Its constructors only pass a message, an inner exception or serialized state to the base.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Library
{
    [Serializable]
    public class DestinationDoesNotExistException : LibraryApiException
    {
        public DestinationDoesNotExistException() { }

        public DestinationDoesNotExistException(string message) : base(message) { }

        public DestinationDoesNotExistException(string message, Exception inner) : base(message, inner) { }

        protected DestinationDoesNotExistException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}

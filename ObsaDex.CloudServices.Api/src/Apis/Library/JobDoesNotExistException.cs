/*
 * Another LibraryApiException subtype, caught by handlers for the base type. Each constructor
 * forwards straight to the base and adds no fields or behavior of its own.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Library
{
    [Serializable]
    public class JobDoesNotExistException : LibraryApiException
    {
        public JobDoesNotExistException() { }

        public JobDoesNotExistException(string message) : base(message) { }

        public JobDoesNotExistException(string message, Exception inner) : base(message, inner) { }

        protected JobDoesNotExistException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}

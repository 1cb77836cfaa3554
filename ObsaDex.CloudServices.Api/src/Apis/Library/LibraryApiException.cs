/*
 * Common base for DestinationDoesNotExistException and JobDoesNotExistException, so callers can
 * catch both through one type. It adds nothing to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Library
{
    [Serializable]
    public class LibraryApiException : Exception
    {
        public LibraryApiException() { }

        public LibraryApiException(string message) : base(message) { }

        public LibraryApiException(string message, Exception inner) : base(message, inner) { }

        protected LibraryApiException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
    }
}

/*
 * Defines what LibraryApi throws, carrying the response's error string, when a 404 answers a
 * nested listing, a publish detail or a put into a folder publish. It derives from
 * LibraryApiException, so a catch of that base type also catches it.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Library
{
    /// <summary>
    /// Thrown when the service answers 404 Not Found for a publish.
    /// </summary>
    [Serializable]
    public class PublishDoesNotExistException : LibraryApiException
    {
        public PublishDoesNotExistException()
        {
        }

        public PublishDoesNotExistException(string message)
            : base(message)
        {
        }

        public PublishDoesNotExistException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected PublishDoesNotExistException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

/*
 * Defines the exception for a file the storage service reports as not found, with constructors for
 * no message, a message, a message with a cause, and serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    /// <summary>
    /// Thrown when the storage service answers 404 Not Found for a file.
    /// </summary>
    [Serializable]
    public class InvalidCloudFileException : Exception
    {
        public InvalidCloudFileException()
        {
        }

        public InvalidCloudFileException(string message)
            : base(message)
        {
        }

        public InvalidCloudFileException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Needed with the Serializable attribute so the exception can be rebuilt from serialized
        /// data.
        /// </summary>
        protected InvalidCloudFileException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

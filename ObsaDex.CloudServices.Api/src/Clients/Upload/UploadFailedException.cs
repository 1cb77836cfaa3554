/*
 * Defines the exception raised when an upload cannot be finished, with constructors for no
 * message, a message, a message with a cause, and serialized data.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Clients.Upload
{
    /// <summary>
    /// Thrown when an upload cannot be finished.
    /// </summary>
    [Serializable]
    public class UploadFailedException : Exception
    {
        public UploadFailedException()
        {
        }

        public UploadFailedException(string message)
            : base(message)
        {
        }

        public UploadFailedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data, as the Serializable attribute requires.
        /// </summary>
        protected UploadFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

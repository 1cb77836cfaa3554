using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
    /// <summary>
    /// Thrown when the storage service answers 422 to a request it cannot process.
    /// </summary>
    [Serializable]
    public class RequestFormatException : Exception
    {
        public RequestFormatException()
        {
        }

        public RequestFormatException(string message)
            : base(message)
        {
        }

        public RequestFormatException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected RequestFormatException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    /// <summary>
    /// Meant for an id that is not found; nothing in this library throws it.
    /// </summary>
    [Serializable]
    public class IdNotFoundException : Exception
    {
        public IdNotFoundException() { }

        public IdNotFoundException(string message) : base(message) { }

        public IdNotFoundException(string message, Exception inner) : base(message, inner) { }

        protected IdNotFoundException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}

using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    /// <summary>
    /// The class name differs from its file name; nothing shown here throws it, so its exact
    /// meaning comes from its callers.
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

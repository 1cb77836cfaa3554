using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    /// <summary>
    /// The class name differs from its file name; it is meant for bodies that cannot be turned into
    /// the expected type, but the shown code never raises it.
    /// </summary>
    [Serializable]
    public class DeserializationFailureException : Exception
    {
        public DeserializationFailureException() { }

        public DeserializationFailureException(string message) : base(message) { }

        public DeserializationFailureException(string message,
                                               Exception inner) : base(message, inner) { }

        protected DeserializationFailureException(SerializationInfo info,
                                                  StreamingContext context)
            : base(info, context) { }
    }
}

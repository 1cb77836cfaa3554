/*
 * Declares a serializable exception that carries only a message and an optional inner exception,
 * adding nothing to Exception itself.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis
{
    [Serializable]
    public class ObjectModifiedException : Exception
    {
        public ObjectModifiedException()
        {
        }

        public ObjectModifiedException(string message)
            : base(message)
        {
        }

        public ObjectModifiedException(string message, Exception inner)
            : base(message, inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception from serialized data when it is deserialized.
        /// </summary>
        protected ObjectModifiedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

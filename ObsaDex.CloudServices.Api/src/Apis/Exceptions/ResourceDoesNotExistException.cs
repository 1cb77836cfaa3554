/*
 * CollectionApi raises this exception on HTTP 404, when listing collections or deleting a named
 * one. The four standard constructors let it carry a message, an inner exception or serialized
 * state.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    [Serializable]
    public class ResourceDoesNotExistException : Exception
    {
        public ResourceDoesNotExistException() { }

        public ResourceDoesNotExistException(string message) : base(message) { }

        public ResourceDoesNotExistException(string message,
                                             Exception inner)
            : base(message, inner) { }

        protected ResourceDoesNotExistException(SerializationInfo info,
                                                StreamingContext context)
            : base(info, context) { }
    }
}

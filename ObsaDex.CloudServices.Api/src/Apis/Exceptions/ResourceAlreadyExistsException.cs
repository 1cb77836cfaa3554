/*
 * CollectionApi raises this exception when creating a collection gets HTTP 409 Conflict. The
 * protected constructor rebuilds it from serialized data, as [Serializable] exceptions require.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Exceptions
{
    [Serializable]
    public class ResourceAlreadyExistsException : Exception
    {
        public ResourceAlreadyExistsException() { }

        public ResourceAlreadyExistsException(string message) : base(message) { }

        public ResourceAlreadyExistsException(string message, Exception inner) : base(message, inner) { }

        protected ResourceAlreadyExistsException(SerializationInfo info, StreamingContext context)
            : base(info, context) { }
    }
}

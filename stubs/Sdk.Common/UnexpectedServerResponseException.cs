// Stand-in for the maker's ObsaDex.CloudServices.Sdk.Common library (not served): the exception
// for a server reply that a call did not expect.
using System;
using System.Runtime.Serialization;
using RestSharp;

namespace ObsaDex.CloudServices.Sdk.Common
{
    /// <summary>
    /// Thrown for a status or body that a call does not expect; keeps the response when given.
    /// </summary>
    [Serializable]
    public class UnexpectedServerResponseException : Exception
    {
        public UnexpectedServerResponseException()
        {
        }

        public UnexpectedServerResponseException(string message)
            : base(message)
        {
        }

        public UnexpectedServerResponseException(string message, Exception inner)
            : base(message, inner)
        {
        }

        public UnexpectedServerResponseException(string message, IRestResponse response)
            : base(message)
        {
            Response = response;
        }

        protected UnexpectedServerResponseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        [field: NonSerialized]
        public IRestResponse Response { get; private set; }
    }
}

/*
 * Serializable exception for failures getting a share, with the standard four constructors that
 * forward to Exception and no state of its own.
 */
namespace ObsaDex.CloudServices.Api.Apis.Presentation.Model
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class GetShareException : Exception
    {
        public GetShareException()
        {
        }

        public GetShareException(string message) : base(message)
        {
        }

        public GetShareException(string message, Exception inner) : base(message, inner)
        {
        }

        protected GetShareException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

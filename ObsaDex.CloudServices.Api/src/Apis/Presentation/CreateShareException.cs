/*
 * Serializable exception for share creation failures, with the usual message, inner-exception and
 * deserialization constructors so it can cross serialization boundaries like any Exception.
 */
namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    using System;
    using System.Runtime.Serialization;

    [Serializable]
    public class CreateShareException : Exception
    {
        public CreateShareException()
        {
        }

        public CreateShareException(string message) : base(message)
        {
        }

        public CreateShareException(string message, Exception inner) : base(message, inner)
        {
        }

        protected CreateShareException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

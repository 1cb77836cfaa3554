using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Errors
{
    /// <summary>
    /// Lives in the Errors namespace rather than Exceptions, so callers need that using directive
    /// to catch it. The protected constructor lets the serializer rebuild the exception when it
    /// crosses a remoting or AppDomain boundary.
    /// </summary>
    [Serializable]
    public class UpdateAuthCredentialsException : Exception
    {
        // Constructors

        // Constructor with no arguments
        public UpdateAuthCredentialsException()
        {
        }

        // Constructor that takes a message
        public UpdateAuthCredentialsException(string message)
            : base(message)
        {
        }

        // Constructor that takes a message and inner exception
        public UpdateAuthCredentialsException(string message,
                                              Exception innerException)
            : base(message, innerException)
        {
        }

        // Serialization constructor
        protected UpdateAuthCredentialsException(SerializationInfo info,
                                                 StreamingContext context)
            : base(info, context)
        {
        }
    }
}

/*
 * UserAlreadyInGroupException is thrown, through its parameterless constructor, by GroupApi's
 * error handler whenever the service answers 409 Conflict.
 */
namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// It derives from Exception, not PresentApiException, so handlers for that base type let it
    /// pass through.
    /// </summary>
    [Serializable]
    public class UserAlreadyInGroupException : Exception
    {
        public UserAlreadyInGroupException()
        {
        }

        public UserAlreadyInGroupException(string message)
            : base(message)
        {
        }

        public UserAlreadyInGroupException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected UserAlreadyInGroupException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

/*
 * UpdateShareException is what ShareApi's update calls throw when the service answers with
 * anything other than 204 No Content.
 */
namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    using System;
    using System.Runtime.Serialization;

    /// <summary>
    /// It derives from Exception directly, so a handler catching PresentApiException does not catch
    /// it.
    /// </summary>
    [Serializable]
    public class UpdateShareException : Exception
    {
        public UpdateShareException()
        {
        }

        public UpdateShareException(string message)
            : base(message)
        {
        }

        public UpdateShareException(string message, Exception inner)
            : base(message, inner)
        {
        }

        protected UpdateShareException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}

/*
 * Exception the activation key client raises for 403 replies and for content it cannot parse. It
 * adds no state, so every constructor forwards to Exception.
 */
using System;

namespace ObsaDex.CloudServices.Api.Apis.Activation
{
    [Serializable]
    public class ActivationKeyApiException : Exception
    {
        public ActivationKeyApiException()
        {
        }

        public ActivationKeyApiException(string message)
            : base(message)
        {
        }

        public ActivationKeyApiException(string message, Exception inner)
            : base(message, inner)
        {
        }
	
        /// <summary>
        /// Serialization constructor, which [Serializable] exceptions need so they can be rebuilt
        /// from SerializationInfo.
        /// </summary>
        protected ActivationKeyApiException(
            System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }
    }
}

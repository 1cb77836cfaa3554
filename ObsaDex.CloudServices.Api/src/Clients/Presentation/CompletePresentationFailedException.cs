/*
 * Serializable exception deriving directly from Exception and adding no state of its own. Each of
 * its constructors forwards to the base Exception constructor of the same shape.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Clients.Presentation
{
    [Serializable]
    public class CompletePresentationFailedException : Exception
    {
        public CompletePresentationFailedException()
        {
        }

        public CompletePresentationFailedException( string message )
                : base( message )
        {
        }

        public CompletePresentationFailedException( string message, Exception inner )
                : base( message, inner )
        {
        }

        /// <summary>
        /// Protected serialization constructor, used when a serialized instance is rebuilt.
        /// </summary>
        protected CompletePresentationFailedException( SerializationInfo info, StreamingContext context )
                : base( info, context )
        {
        }
    }
}

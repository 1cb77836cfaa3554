/*
 * Serializable exception that MediaApi throws when posting media metadata gets a status other than
 * 200 OK. Its constructors just forward to Exception.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api
{
    [Serializable]
    public class PostMediaException : Exception
    {
        public PostMediaException()
        {
        }

        public PostMediaException(string message) : base(message)
        {
        }

        public PostMediaException(string message, Exception inner) : base(message, inner)
        {
        }

        protected PostMediaException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }
    }
}

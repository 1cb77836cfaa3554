/*
 * Exception that AccountClient catches from profile lookups and wraps in ProfileApiException. It
 * derives from StorageApiException, so a handler for that base type also catches it.
 */
using System;
using System.Runtime.Serialization;
using ObsaDex.CloudServices.Api.Apis.Upload;

namespace ObsaDex.CloudServices.Api.Apis.Profile
{
  [Serializable]
  public class ProfileNotFoundException : StorageApiException
  {
    public ProfileNotFoundException()
    {
    }

    public ProfileNotFoundException(string message)
      : base(message)
    {
    }

    public ProfileNotFoundException(string message, Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>
    /// Protected serialization constructor that lets a serialized instance be rebuilt through the
    /// base type.
    /// </summary>
    protected ProfileNotFoundException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}

/*
 * Base exception type for storage API errors, deriving directly from Exception.
 * ProfileNotFoundException inherits from it.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.Upload
{
  [Serializable]
  public class StorageApiException : Exception
  {
    public StorageApiException()
    {
    }

    public StorageApiException(string message)
      : base(message)
    {
    }

    public StorageApiException(string message, Exception inner)
      : base(message, inner)
    {
    }

    /// <summary>
    /// Serialization constructor; the [Serializable] attribute depends on it so that instances can
    /// be deserialized.
    /// </summary>
    protected StorageApiException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}

/*
 * Serializable exception deriving directly from Exception, not from StorageApiException, so
 * handlers for storage errors do not catch it.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Apis.WebAssembly
{
  [Serializable]
  public class WebAssemblyException : Exception
  {
    public WebAssemblyException()
    {
    }

    public WebAssemblyException(string message)
      : base(message)
    {
    }

    public WebAssemblyException(string message, Exception inner)
      : base(message, inner)
    {
    }

    protected WebAssemblyException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}

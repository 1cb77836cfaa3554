/*
 * Serializable exception that AssetClient throws when a create or delete is attempted without a
 * token provider. It derives directly from Exception.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Clients.AssetService
{
  [Serializable]
  public class AssetClientException : Exception
  {
    public AssetClientException()
    {
    }

    public AssetClientException(string message)
      : base(message)
    {
    }

    public AssetClientException(string message, Exception inner)
      : base(message, inner)
    {
    }

    protected AssetClientException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}

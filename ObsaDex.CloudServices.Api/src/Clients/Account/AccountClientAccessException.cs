/*
 * Serializable exception that AccountClient throws when a required key is missing from a user's
 * default profile. It keeps the KeyNotFoundException as its inner exception and derives directly
 * from Exception.
 */
using System;
using System.Runtime.Serialization;

namespace ObsaDex.CloudServices.Api.Clients.Account
{
  [Serializable]
  public class AccountClientAccessException : Exception
  {
    public AccountClientAccessException()
    {
    }

    public AccountClientAccessException(string message)
      : base(message)
    {
    }

    public AccountClientAccessException(string message, Exception inner)
      : base(message, inner)
    {
    }

    protected AccountClientAccessException(SerializationInfo info, StreamingContext context)
      : base(info, context)
    {
    }
  }
}

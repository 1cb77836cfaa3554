/*
 * Supplies ObsaDex access tokens in blocking or task form. It also defines error and error-detail
 * enums whose EnumMember values give their wire strings.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.OAuth {

   public interface IOauth2AccessTokenProvider {

      ObsaDexAccessToken GetAccessToken();

      Task<ObsaDexAccessToken> GetAccessTokenAsync();
   }

   public enum AccessTokenError {
      
      /// <summary>
      /// NotSet is the first member, so the default value of the enum is NotSet, and it has no
      /// EnumMember string.
      /// </summary>
      NotSet,

      [System.Runtime.Serialization.EnumMember( Value = "invalid_request" )]
      InvalidRequest,

      [System.Runtime.Serialization.EnumMember( Value = "invalid_client" )]
      InvalidClient,

      [System.Runtime.Serialization.EnumMember( Value = "invalid_grant" )]
      InvalidGrant,
   }

   public enum AccessTokenErrorDetail {

      /// <summary>
      /// Like AccessTokenError, this enum defaults to NotSet, which has no mapped string.
      /// </summary>
      NotSet,

      [System.Runtime.Serialization.EnumMember( Value = "INVALID_CREDENTIALS" )]
      InvalidCredentials,

      [System.Runtime.Serialization.EnumMember( Value = "INVALID_SCOPE" )]
      InvalidScope,
   }
}

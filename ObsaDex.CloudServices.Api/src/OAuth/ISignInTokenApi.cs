/*
 * Fetches ObsaDex sign-in tokens in blocking and task form, either plain or domain-restricted. One
 * domain-restricted overload also takes a session authorization restriction string.
 */
using System.Threading.Tasks;

namespace ObsaDex.CloudServices.Api.OAuth {

   public interface ISignInTokenApi {

      ObsaDexSignInToken GetSignInToken();

      Task<ObsaDexSignInToken> GetSignInTokenAsync();

      ObsaDexSignInToken GetDomainRestrictedSigninToken();

      Task<ObsaDexSignInToken> GetDomainRestrictedSigninTokenAsync();

      ObsaDexSignInToken GetDomainRestrictedSigninToken(string sessionAuthorizationRestriction);

      Task<ObsaDexSignInToken> GetDomainRestrictedSigninTokenAsync(string sessionAuthorizationRestriction);
   }
}

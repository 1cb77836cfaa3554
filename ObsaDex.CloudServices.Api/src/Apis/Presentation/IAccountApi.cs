/*
 * Contract for requesting registration tokens in blocking and task-based pairs: with no limits,
 * with a validity period, with a maximum use count, or with both, all returning RegistrationToken.
 */
using ObsaDex.CloudServices.Api.Apis.Presentation.Model;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    using System.Threading.Tasks;

    public interface IAccountApi
    {
        RegistrationToken GetRegistrationToken();
        Task<RegistrationToken> GetRegistrationTokenAsync();

        RegistrationToken GetRegistrationToken(System.TimeSpan validFor);
        Task<RegistrationToken> GetRegistrationTokenAsync(System.TimeSpan validFor);

        RegistrationToken GetRegistrationToken(uint maxUses);
        Task<RegistrationToken> GetRegistrationTokenAsync(uint maxUses);

        RegistrationToken GetRegistrationToken(System.TimeSpan validFor, uint maxUses);
        Task<RegistrationToken> GetRegistrationTokenAsync(System.TimeSpan validFor, uint maxUses);
    }
}

using ObsaDex.CloudServices.Api.OAuth;

namespace ObsaDex.CloudServices.Api.Apis.Presentation
{
    /// <summary>
    /// Makes the presentation service's APIs, each with the given token provider.
    /// </summary>
    public interface IPresentApiFactory
    {
        IAccountApi CreateAccountApi(IOauth2AccessTokenProvider accessTokenProvider);
        IEntitlementsApi CreateEntitlementsApi(IOauth2AccessTokenProvider accessTokenProvider);
        IMediaApi CreateMediaApi(IOauth2AccessTokenProvider accessTokenProvider);
        IShareApi CreateShareApi(IOauth2AccessTokenProvider accessTokenProvider);
        IUserApi CreateUserApi(IOauth2AccessTokenProvider accessTokenProvider);
    }
}

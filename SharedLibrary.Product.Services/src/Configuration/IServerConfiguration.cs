/*
 * Exposes read-only client and user credentials, scope, API, STS and storage base URLs, and a
 * redirect URL.
 */
namespace SharedLibrary.Product.Services.Configuration
{
    public interface IServerConfiguration
    {
        string ClientId { get; }

        string ClientSecret { get; }

        string Scope { get; }

        string Username { get; }

        string Password { get; }

        string ApiBaseUrl { get; }

        string StsBaseUrl { get; }

        string StorageBaseUrl { get; }

        string RedirectUrl { get; }
    }
}

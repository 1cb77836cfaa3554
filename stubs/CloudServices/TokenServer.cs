// Stand-in cloud (stands in for the ObsaDex sign-in/token server): issues opaque access and
// refresh tokens for the seeded clients and users, and checks the bearer tokens of every service.
using System.Collections.Concurrent;
using System.Security.Cryptography;

namespace CloudServices;

/// <summary>
/// A token's holder: the client, the user it acts for (none for a client's own token), its scopes
/// and its expiry.
/// </summary>
public record Grant(string ClientId, string UserId, string[] Scopes, DateTime Expires);

public record SignIn(string UserId, DateTime Expires, string[] Restriction);

public class TokenStore
{
    private readonly ConcurrentDictionary<string, Grant> _accessTokens = new();
    private readonly ConcurrentDictionary<string, Grant> _refreshTokens = new();
    public ConcurrentDictionary<string, (string ClientId, string UserId, string RedirectUri)> Codes { get; } = new();
    public ConcurrentDictionary<string, SignIn> SignIns { get; } = new();

    public static string NewSecret() => Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();

    public object Issue(SeedClient client, string userId, string[] scopes)
    {
        var grant = new Grant(client.ClientId, userId, scopes, DateTime.UtcNow.AddSeconds(client.TokenLifetimeSeconds));
        var accessToken = NewSecret();
        var refreshToken = NewSecret();
        _accessTokens[accessToken] = grant;
        _refreshTokens[refreshToken] = grant;
        return new
        {
            access_token = accessToken,
            token_type = "bearer",
            expires_in = client.TokenLifetimeSeconds,
            refresh_token = refreshToken,
            scope = string.Join(",", scopes),
            obsadex_id = userId
        };
    }

    /// <summary>
    /// A refresh token is good for one exchange.
    /// </summary>
    public Grant Redeem(string refreshToken) =>
        refreshToken != null && _refreshTokens.TryRemove(refreshToken, out var grant) ? grant : null;

    /// <summary>
    /// The grant behind the request's bearer token, or null when it has none that is valid now.
    /// </summary>
    public Grant Authenticate(HttpRequest request)
    {
        var header = request.Headers.Authorization.ToString();
        if (!header.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }
        return _accessTokens.TryGetValue(header.Substring(7).Trim(), out var grant) && grant.Expires > DateTime.UtcNow ? grant : null;
    }
}

public static class TokenServer
{
    private const string Path = "/OAuth/2/31/";

    public static void Map(WebApplication app, CloudState state)
    {
        var seed = state.Seed;
        var tokens = state.Tokens;

        app.MapPost(Path + "Token", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            string Field(string name) => form[name].ToString();

            var client = seed.Clients.FirstOrDefault(c => c.ClientId == Field("client_id"));
            if (client == null || client.ClientSecret != Field("client_secret"))
            {
                return Error("invalid_client");
            }

            var scopes = Field("scope").Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
            if (scopes.Except(client.Scopes).Any())
            {
                return Error("invalid_request", "invalid_scope");
            }

            string userId;
            switch (Field("grant_type"))
            {
                case "password":
                    var user = seed.Users.FirstOrDefault(u => string.Equals(u.Email, Field("username"), StringComparison.OrdinalIgnoreCase));
                    if (user == null || user.Password != Field("password"))
                    {
                        return Error("invalid_request", "invalid_user_credentials");
                    }
                    userId = user.ObsaDexId;
                    break;
                case "authorization_code":
                    if (!tokens.Codes.TryRemove(Field("code"), out var code) || code.ClientId != client.ClientId || code.RedirectUri != Field("redirect_uri"))
                    {
                        return Error("invalid_grant");
                    }
                    userId = code.UserId;
                    break;
                case "refresh_token":
                    var grant = tokens.Redeem(Field("refresh_token"));
                    if (grant == null || grant.ClientId != client.ClientId)
                    {
                        return Error("invalid_grant");
                    }
                    userId = grant.UserId;
                    // A refresh keeps to the grant's scopes: all of them, or those asked for that it holds.
                    scopes = scopes.Length == 0 ? grant.Scopes : scopes.Intersect(grant.Scopes).ToArray();
                    break;
                case "signin_token":
                    if (!tokens.SignIns.TryRemove(Field("signin_token"), out var signIn) || signIn.Expires < DateTime.UtcNow)
                    {
                        return Error("invalid_grant");
                    }
                    userId = signIn.UserId;
                    // A session restricted to some scopes keeps only those.
                    if (signIn.Restriction.Length > 0)
                    {
                        scopes = scopes.Intersect(signIn.Restriction).ToArray();
                    }
                    break;
                case "client_credentials":
                    userId = string.IsNullOrEmpty(Field("obsadex_id")) ? null : Field("obsadex_id");
                    if (userId != null && state.User(userId) == null)
                    {
                        return Error("invalid_grant");
                    }
                    break;
                default:
                    return Error("unsupported_grant_type");
            }

            return Results.Json(tokens.Issue(client, userId, scopes));
        });

        app.MapPost(Path + "SignInToken", async (HttpRequest request) =>
        {
            var grant = tokens.Authenticate(request);
            if (grant?.UserId == null)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }

            var form = request.HasFormContentType ? await request.ReadFormAsync() : null;
            var restricted = form != null && form["domain_restricted_session"] == "true";
            var restriction = restricted
                ? form["session_authorization_restriction"].ToString().Split(',', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                : Array.Empty<string>();
            var signInToken = TokenStore.NewSecret();
            var expires = DateTime.UtcNow.AddMinutes(5);
            tokens.SignIns[signInToken] = new SignIn(grant.UserId, expires, restriction);
            return Results.Json(new { token = signInToken, expiration_date = expires.ToString("r") }, statusCode: StatusCodes.Status201Created);
        });

        // The browser's part of the authorization-code grant: a signed-in user is sent back to the
        // client's redirect URI with a one-time code.
        app.MapPost(Path + "Authorize", async (HttpRequest request) =>
        {
            var form = await request.ReadFormAsync();
            var client = seed.Clients.FirstOrDefault(c => c.ClientId == form["client_id"]);
            var user = seed.Users.FirstOrDefault(u => string.Equals(u.Email, form["username"], StringComparison.OrdinalIgnoreCase));
            if (client == null || !Uri.TryCreate(form["redirect_uri"], UriKind.Absolute, out var redirectUri))
            {
                return Results.BadRequest();
            }
            if (user == null || user.Password != form["password"])
            {
                return Results.Unauthorized();
            }

            var code = TokenStore.NewSecret();
            tokens.Codes[code] = (client.ClientId, user.ObsaDexId, redirectUri.AbsoluteUri);
            return Results.Redirect(redirectUri.AbsoluteUri + (redirectUri.Query.Length > 0 ? "&" : "?") + "code=" + code);
        });
    }

    private static IResult Error(string error, string detail = null) => Results.Json(new { error, error_detail = detail });
}

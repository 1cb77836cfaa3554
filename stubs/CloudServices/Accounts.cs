// Stand-in cloud (stands in for the ObsaDex account services): user profiles built from the seeded
// users, under /api/v1/profiles, and the activation-key service under /v/1, which is a licence
// check and refuses every call.
namespace CloudServices;

public static class Accounts
{
    public const string DefaultProfileName = "default";
    public const string TrustedScope = "tsc.profile.trusted";

    public static void Map(WebApplication app, CloudState state)
    {
        // Email and is-activated are private: only the user, or a client token with the trusted
        // profile scope, reads them. The display name is public.
        app.MapGroup("/api/v1/profiles").RequireToken(state).MapGet("/{obsaDexId}/{profileName}", (string obsaDexId, string profileName, HttpRequest request) =>
        {
            var user = state.User(obsaDexId);
            if (user == null || profileName != DefaultProfileName)
            {
                return Results.NotFound();
            }
            var caller = state.Tokens.Authenticate(request);
            var data = new Dictionary<string, string> { ["DisplayName"] = user.DisplayName };
            if (caller.UserId == obsaDexId || (caller.UserId == null && caller.Scopes.Contains(TrustedScope)))
            {
                data["Email"] = user.Email;
                data["IsActivated"] = user.IsActivated ? "true" : "false";
            }
            return Results.Json(new { Name = profileName, Data = data });
        });

        // Activation keys are a licence check: no key is ever made or accepted.
        app.MapPost("/v/1/key/{obsaDexId}/{key}", () => Results.StatusCode(StatusCodes.Status406NotAcceptable));
        app.MapMethods("/v/1/key/{**rest}", new[] { "GET", "PUT", "POST", "DELETE" }, () => Results.StatusCode(StatusCodes.Status403Forbidden));
    }
}

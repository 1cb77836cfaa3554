// Stand-in cloud (stands in for the ObsaDex cloud services): builds the one web app that serves
// every service on one origin, with its state in memory and seeded from seed.json.
using System.Collections.Concurrent;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace CloudServices;

public static class CloudApp
{
    public static WebApplication Build(string[] args)
    {
        var builder = WebApplication.CreateBuilder(new WebApplicationOptions { Args = args, ContentRootPath = AppContext.BaseDirectory });
        builder.Logging.SetMinimumLevel(LogLevel.Warning);
        // Bodies are written with the property names as declared, as the library reads them.
        builder.Services.ConfigureHttpJsonOptions(o => o.SerializerOptions.PropertyNamingPolicy = null);
        var state = new CloudState(Seed.Load(Path.Combine(AppContext.BaseDirectory, "seed.json")));
        builder.Services.AddSingleton(state);
        var app = builder.Build();

        TokenServer.Map(app, state);
        Storage.Map(app, state);
        Presentation.Map(app, state);
        Assets.Map(app, state);
        Accounts.Map(app, state);
        Quizzes.Map(app, state);
        Captures.Map(app, state);
        Library.Map(app, state);
        Projects.Map(app, state);
        return app;
    }
}

/// <summary>
/// What every service shares: the seed, the tokens it issued, and the stored files.
/// </summary>
public class CloudState
{
    public CloudState(Seed seed)
    {
        Seed = seed;
        Tokens = new TokenStore();
    }

    public ConcurrentDictionary<string, StoredFile> Files { get; } = new();
    public ConcurrentDictionary<string, Share> Shares { get; } = new();
    public ConcurrentDictionary<string, Media> Media { get; } = new();
    public ConcurrentDictionary<string, Quiz> Quizzes { get; } = new();
    public ConcurrentDictionary<string, Capture> Captures { get; } = new();
    public ConcurrentDictionary<string, Publish> Publishes { get; } = new();

    public Publish FindPublish(string destinationId, string publishId) =>
        publishId != null && Publishes.TryGetValue(publishId, out var publish) && publish.DestinationId == destinationId ? publish : null;

    public Seed Seed { get; }
    public TokenStore Tokens { get; }

    public SeedUser User(string obsaDexId) => Seed.Users.FirstOrDefault(u => u.ObsaDexId == obsaDexId);

    /// <summary>
    /// The user that the request's bearer token acts for.
    /// </summary>
    public string Caller(HttpRequest request) => Tokens.Authenticate(request)?.UserId;

    /// <summary>
    /// The user that "me" or an id names, when it is the token's own user; a user reads and
    /// writes only their own captures and library.
    /// </summary>
    public string Owner(string id, HttpRequest request)
    {
        var caller = Caller(request);
        return caller != null && (id == "me" || id == caller) ? caller : null;
    }

    public SeedUser UserByEmail(string email) => Seed.Users.FirstOrDefault(u => string.Equals(u.Email, email, StringComparison.OrdinalIgnoreCase));
}

public static class CloudExtensions
{
    /// <summary>
    /// Answers 401 to a request without a valid bearer token.
    /// </summary>
    public static RouteGroupBuilder RequireToken(this RouteGroupBuilder group, CloudState state)
    {
        group.AddEndpointFilter(async (context, next) =>
            state.Tokens.Authenticate(context.HttpContext.Request) == null ? Results.Unauthorized() : await next(context));
        return group;
    }

    /// <summary>
    /// The page of items that starts after the one whose id is from, at most take long.
    /// </summary>
    public static IEnumerable<T> Page<T>(this IEnumerable<T> items, Func<T, string> id, string from, int? take)
    {
        if (!string.IsNullOrEmpty(from))
        {
            items = items.SkipWhile(i => id(i) != from).Skip(1);
        }
        return take.HasValue ? items.Take(take.Value) : items;
    }

    /// <summary>
    /// The items that an OData filter of the form <field> eq '<value>' keeps, or null when the
    /// filter has another form or names no field of T.
    /// </summary>
    public static IEnumerable<T> WhereEquals<T>(this IEnumerable<T> items, string filter)
    {
        var match = Regex.Match(filter.Trim(), @"^(\w+)\s+eq\s+'(.*)'$");
        var field = match.Success ? typeof(T).GetProperties().FirstOrDefault(p => string.Equals(p.Name, match.Groups[1].Value, StringComparison.OrdinalIgnoreCase)) : null;
        return field == null ? null : items.Where(i => Convert.ToString(field.GetValue(i)) == match.Groups[2].Value);
    }
}

public class Seed
{
    public List<SeedUser> Users { get; set; } = new();
    public List<SeedClient> Clients { get; set; } = new();
    public List<SeedGroup> Groups { get; set; } = new();
    public SeedInstance Instance { get; set; }
    public List<Quiz> Quizzes { get; set; } = new();
    public List<SeedDestination> Destinations { get; set; } = new();

    public static Seed Load(string path) =>
        JsonSerializer.Deserialize<Seed>(File.ReadAllText(path), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
}

public class SeedUser
{
    public string ObsaDexId { get; set; }
    public string Email { get; set; }
    public string Password { get; set; }
    public string DisplayName { get; set; }
    public bool IsActivated { get; set; }
}

public class SeedClient
{
    public string ClientId { get; set; }
    public string ClientSecret { get; set; }
    public List<string> Scopes { get; set; } = new();
    public int TokenLifetimeSeconds { get; set; } = 3600;
}

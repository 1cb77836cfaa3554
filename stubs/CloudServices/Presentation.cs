// Stand-in cloud (stands in for the ObsaDex presentation service, under /api/v1): the signed-in
// user's profile, entitlements (always unpaid), registration tokens, shares, media, groups and the
// instance information.
using System.Collections.Concurrent;
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace CloudServices;

public class Share
{
    public string Hash { get; } = Guid.NewGuid().ToString("N").Substring(0, 12);
    public string FileId { get; set; }
    public string Title { get; set; }
    public string Privacy { get; set; }
    public string Url { get; set; }
    public DateTime Created { get; } = DateTime.UtcNow;
}

public class Media
{
    public string FileId { get; set; }
    public string Owner { get; set; }
    public string Title { get; set; }
    public string Description { get; set; }
    public DateTime? DateRecorded { get; set; }
    public List<string> Tags { get; set; } = new();
    public string PosterId { get; set; }
    public string SpriteId { get; set; }
    public string XmpId { get; set; }
    public DateTime Posted { get; } = DateTime.UtcNow;
    public bool IsDownloadable => Tags.Contains("downloadable");
}

public class SeedGroup
{
    public string Id { get; set; }
    public string Name { get; set; }
    public List<SeedMember> Members { get; set; } = new();
    public List<string> Videos { get; set; } = new();
    public Dictionary<string, DateTime> Added { get; } = new();
}

public class SeedMember
{
    public string Email { get; set; }
    public string Role { get; set; }
}

public class SeedInstance
{
    public string InstanceDescription { get; set; }
    public string ClientId { get; set; }
}

public static class Presentation
{
    public static void Map(WebApplication app, CloudState state)
    {
        var shares = state.Shares;
        var media = state.Media;
        var v1 = app.MapGroup("/api/v1");
        var authorized = app.MapGroup("/api/v1").RequireToken(state);

        v1.MapGet("/instanceinformation", () => Results.Json(state.Seed.Instance));

        authorized.MapGet("/User/Profile", (HttpRequest request) =>
        {
            var user = state.User(state.Caller(request));
            return user == null ? Results.Unauthorized() : Results.Json(new { user.Email, user.ObsaDexId });
        });

        // Entitlements are a billing answer: every one asked for is unpaid.
        authorized.MapGet("/entitlements", (string items) =>
            Results.Json(items.Split(',', StringSplitOptions.RemoveEmptyEntries).Distinct().ToDictionary(i => i, i => "false")));

        authorized.MapPost("/account/RegistrationToken", async (HttpRequest request) =>
        {
            var body = await ReadJson(request);
            var hours = body == null ? null : Storage.Text(body, "ValidForHours");
            var maxUses = body == null ? null : Storage.Text(body, "MaxUses");
            var token = TokenStore.NewSecret();
            return Results.Json(new
            {
                Token = token,
                ConsumptionUrl = $"{request.Scheme}://{request.Host}/register/{token}",
                MaxUses = maxUses == null ? (int?)null : int.Parse(maxUses, CultureInfo.InvariantCulture),
                ExpirationDate = hours == null ? (DateTime?)null : DateTime.UtcNow.AddHours(double.Parse(hours, CultureInfo.InvariantCulture))
            });
        });

        authorized.MapPost("/shares", async (HttpRequest request) =>
        {
            var body = await JsonDocument.ParseAsync(request.Body);
            var share = new Share { FileId = Storage.Text(body, "fileId"), Title = Storage.Text(body, "title"), Privacy = Storage.Text(body, "privacy") ?? "private" };
            share.Url = $"{request.Scheme}://{request.Host}/present/{share.Hash}";
            shares[share.Hash] = share;
            return Results.Json(ShareResponse(share), statusCode: StatusCodes.Status201Created);
        });

        authorized.MapGet("/shares/{hash}", (string hash) =>
            shares.TryGetValue(hash, out var share) ? Results.Json(ShareResponse(share)) : Results.NotFound());

        authorized.MapMethods("/shares/{hash}", new[] { "PATCH" }, async (string hash, HttpRequest request) =>
        {
            if (!shares.TryGetValue(hash, out var share))
            {
                return Results.NotFound();
            }
            var body = await JsonDocument.ParseAsync(request.Body);
            share.FileId = Storage.Text(body, "fileId") ?? share.FileId;
            share.Privacy = Storage.Text(body, "privacy") ?? share.Privacy;
            return Results.NoContent();
        });

        authorized.MapDelete("/shares/{hash}", (string hash) =>
            shares.TryRemove(hash, out var share) ? Results.Json(ShareResponse(share)) : Results.NotFound());

        authorized.MapPost("/media/{videoId}", async (string videoId, HttpRequest request) =>
        {
            if (!state.Files.TryGetValue(videoId, out var file))
            {
                return Results.NotFound();
            }
            var body = await JsonDocument.ParseAsync(request.Body);
            var tags = Storage.Property(body.RootElement, "Tags");
            media[videoId] = new Media
            {
                FileId = videoId,
                Owner = file.Owner,
                Title = Storage.Text(body, "Title"),
                Description = Storage.Text(body, "Description"),
                DateRecorded = DataContractDate(Storage.Text(body, "DateRecorded")),
                Tags = tags.ValueKind == JsonValueKind.Array ? tags.EnumerateArray().Select(t => t.GetString()).ToList() : new List<string>(),
                PosterId = Storage.Text(body, "PosterFileId"),
                SpriteId = Storage.Text(body, "SpriteFileId"),
                XmpId = Storage.Text(body, "XmpFileId")
            };
            return Results.Ok();
        });

        authorized.MapGet("/user/{id}/ownedvideos", (string id, int? take, string from, string matchTags, HttpRequest request) =>
        {
            if (state.User(id) == null)
            {
                return Results.BadRequest();
            }
            var owned = media.Values.Where(m => m.Owner == id).OrderBy(m => m.Posted);
            return Results.Json(Filter(owned, m => m, matchTags).Page(m => m.FileId, from, take).Select(m => Details(request, state, m, null)));
        });

        authorized.MapGet("/user/{id}/groups", (string id, int? take, string from) =>
        {
            var user = state.User(id);
            if (user == null)
            {
                return Results.BadRequest();
            }
            lock (state.Seed.Groups)
            {
                var groups = state.Seed.Groups.Where(g => g.Members.Any(m => m.Email == user.Email)).ToList();
                return Results.Json(groups.Page(g => g.Id, from, take)
                    .Select(g => new { g.Id, g.Name, Members = g.Members.Select(m => m.Email).ToList(), Videos = g.Videos.ToList() }));
            }
        });

        authorized.MapGet("/group/{id}/members", (string id) => WithGroup(state, id, group =>
            Results.Json(group.Members.Select(m => new { Id = group.Id + ":" + m.Email, state.UserByEmail(m.Email)?.ObsaDexId, EmailAddress = m.Email, m.Role }))));

        authorized.MapGet("/group/{id}/media", (string id, int? take, string from, string matchTags, HttpRequest request) => WithGroup(state, id, group =>
        {
            var inGroup = group.Videos.Where(h => shares.TryGetValue(h, out var s) && media.ContainsKey(s.FileId)).Select(h => (Media: media[shares[h].FileId], Share: shares[h]));
            return Results.Json(Filter(inGroup, i => i.Media, matchTags).Page(i => i.Media.FileId, from, take).Select(i => Details(request, state, i.Media, group, i.Share)));
        }));

        authorized.MapPut("/group/{id}/videos", async (string id, HttpRequest request) =>
        {
            var hash = Storage.Text(await JsonDocument.ParseAsync(request.Body), "hash");
            return WithGroup(state, id, group =>
            {
                if (hash == null || !shares.ContainsKey(hash))
                {
                    return Results.UnprocessableEntity();
                }
                if (!group.Videos.Contains(hash))
                {
                    group.Videos.Add(hash);
                    group.Added[hash] = DateTime.UtcNow;
                }
                return Results.NoContent();
            });
        });

        authorized.MapDelete("/group/{id}/videos", async (string id, HttpRequest request) =>
        {
            var hash = Storage.Text(await JsonDocument.ParseAsync(request.Body), "hash");
            return WithGroup(state, id, group => group.Videos.Remove(hash) ? Results.NoContent() : Results.UnprocessableEntity());
        });

        authorized.MapPut("/group/{id}/members", async (string id, HttpRequest request) =>
        {
            var body = await JsonDocument.ParseAsync(request.Body);
            var email = Storage.Text(body, "emailAddress");
            return WithGroup(state, id, group =>
            {
                if (group.Members.Any(m => string.Equals(m.Email, email, StringComparison.OrdinalIgnoreCase)))
                {
                    return Results.Conflict();
                }
                group.Members.Add(new SeedMember { Email = email, Role = Storage.Text(body, "role") });
                return Results.Ok();
            });
        });
    }

    private static IResult WithGroup(CloudState state, string id, Func<SeedGroup, IResult> action)
    {
        lock (state.Seed.Groups)
        {
            var group = state.Seed.Groups.FirstOrDefault(g => g.Id == id);
            return group == null ? Results.NotFound() : action(group);
        }
    }

    private static IEnumerable<T> Filter<T>(IEnumerable<T> items, Func<T, Media> media, string matchTags) => matchTags switch
    {
        "downloadable" => items.Where(i => media(i).IsDownloadable),
        "notdownloadable" => items.Where(i => !media(i).IsDownloadable),
        _ => items
    };

    private static object ShareResponse(Share share) => new { share.FileId, share.Hash, share.Url, share.Title, share.Privacy };

    /// <summary>
    /// A group's item shows the share that the group holds; an owned video shows its first share.
    /// </summary>
    private static object Details(HttpRequest request, CloudState state, Media m, SeedGroup group, Share share = null)
    {
        share ??= state.Shares.Values.FirstOrDefault(s => s.FileId == m.FileId);
        state.Files.TryGetValue(m.FileId, out var file);
        return new
        {
            ObsaDexId = m.Owner,
            MediaId = m.FileId,
            Id = m.FileId,
            m.Title,
            m.Description,
            UploadDateTime = m.Posted,
            SharedDateTime = share?.Created ?? m.Posted,
            RecordedDateTime = m.DateRecorded ?? m.Posted,
            AddedToGroupDateTime = share != null && group != null && group.Added.TryGetValue(share.Hash, out var added) ? added : (DateTime?)null,
            ContentUrl = file == null ? null : Storage.ContentUrl(request, file),
            m.IsDownloadable,
            IsReady = true,
            IsVideo = true,
            Url = share?.Url,
            share?.Privacy,
            share?.Hash,
            m.PosterId,
            m.SpriteId,
            m.XmpId,
            SizeInBytes = file?.Content.LongLength ?? 0
        };
    }

    private static async Task<JsonDocument> ReadJson(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        var text = await reader.ReadToEndAsync();
        return string.IsNullOrWhiteSpace(text) ? null : JsonDocument.Parse(text);
    }

    /// <summary>
    /// Reads a data-contract JSON date, /Date(milliseconds+offset)/.
    /// </summary>
    public static DateTime? DataContractDate(string value)
    {
        // Only the milliseconds are read and the offset is ignored. The milliseconds alone give
        // the UTC instant, so a date that carries an offset comes back here with Kind Utc, whereas
        // DataContractJsonSerializer returns such a date as local time.
        var match = value == null ? null : Regex.Match(value, @"/Date\((-?\d+)");
        return match == null || !match.Success ? null : DateTimeOffset.FromUnixTimeMilliseconds(long.Parse(match.Groups[1].Value)).UtcDateTime;
    }
}

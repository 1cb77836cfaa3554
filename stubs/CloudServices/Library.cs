// Stand-in cloud (stands in for the ObsaDex library service, under /api/v1/library): each user's
// publish destinations, seeded from seed.json, the publishes put in them and the jobs that make
// those publishes. "me" is the token's user.
using System.Collections.Concurrent;
using System.Text.Json;

namespace CloudServices;

public class SeedDestination
{
    public string Id { get; set; }
    public string Owner { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string AccountName { get; set; }
    public string LogoUrl { get; set; }
    public List<string> SupportedActions { get; set; } = new();
}

public class Publish
{
    public string Id { get; } = Guid.NewGuid().ToString("N");
    public string DestinationId { get; set; }
    public string ParentId { get; set; }
    public string FileId { get; set; }
    public string Title { get; set; }
    public string Url { get; set; }
    public DateTime Date { get; } = DateTime.UtcNow;
    public long Order { get; set; }
}

public record LibraryJob(string Id, string PublishId, string Owner);

public static class Library
{
    public static void Map(WebApplication app, CloudState state)
    {
        var destinations = new ConcurrentDictionary<string, SeedDestination>(state.Seed.Destinations.ToDictionary(d => d.Id));
        var publishes = state.Publishes;
        var jobs = new ConcurrentDictionary<string, LibraryJob>();
        long order = 0;
        var group = app.MapGroup("/api/v1/library/{id}").RequireToken(state);

        SeedDestination Destination(string id, string destinationId, HttpRequest request) =>
            destinations.TryGetValue(destinationId, out var destination) && destination.Owner == state.Owner(id, request) ? destination : null;

        Publish Find(SeedDestination destination, string publishId) =>
            destination == null ? null : state.FindPublish(destination.Id, publishId);

        bool IsFolder(Publish p) => publishes.Values.Any(c => c.ParentId == p.Id);

        object Summary(Publish p) => new { p.Id, p.Title, p.Url, p.FileId, p.Date, IsFolder = IsFolder(p) };

        IResult Listing(string destinationId, string parentId) => Results.Json(new
        {
            Publishes = publishes.Values.Where(p => p.DestinationId == destinationId && p.ParentId == parentId).OrderBy(p => p.Order).Select(Summary)
        });

        group.MapGet("/destinations", (string id, HttpRequest request) =>
        {
            var owner = state.Owner(id, request);
            return owner == null
                ? Results.StatusCode(StatusCodes.Status403Forbidden)
                : Results.Json(destinations.Values.Where(d => d.Owner == owner).OrderBy(d => d.Id)
                    .Select(d => new { d.Id, d.Name, d.Description, d.AccountName, d.LogoUrl, d.SupportedActions }));
        });

        // Removing a destination removes its publishes.
        group.MapDelete("/destinations/{destinationId}", (string id, string destinationId, HttpRequest request) =>
        {
            if (Destination(id, destinationId, request) == null || !destinations.TryRemove(destinationId, out _))
            {
                return Results.NotFound();
            }
            foreach (var publish in publishes.Values.Where(p => p.DestinationId == destinationId))
            {
                publishes.TryRemove(publish.Id, out _);
            }
            return Results.NoContent();
        });

        group.MapGet("/destinations/{destinationId}/publishes", (string id, string destinationId, HttpRequest request) =>
            Destination(id, destinationId, request) == null ? Results.NotFound() : Listing(destinationId, null));

        group.MapGet("/destinations/{destinationId}/publishes/{publishId}/publishes", (string id, string destinationId, string publishId, HttpRequest request) =>
            Find(Destination(id, destinationId, request), publishId) == null ? Results.NotFound() : Listing(destinationId, publishId));

        group.MapGet("/destinations/{destinationId}/publishes/{publishId}", (string id, string destinationId, string publishId, HttpRequest request) =>
            Find(Destination(id, destinationId, request), publishId) is { } p
                ? Results.Json(new { p.Id, p.Title, p.Url, p.FileId, p.Date, IsFolder = IsFolder(p), p.DestinationId })
                : Results.NotFound());

        // Putting a stored file in a destination makes a publish of it, inside the folder publish
        // when one is given, and a job that reports that publish.
        group.MapPost("/destinations/{destinationId}/publishes", async (string id, string destinationId, HttpRequest request) =>
        {
            var destination = Destination(id, destinationId, request);
            var body = await JsonDocument.ParseAsync(request.Body);
            var parentId = Storage.Text(body, "ParentPublishId");
            if (destination == null || (parentId != null && Find(destination, parentId) == null))
            {
                return Results.NotFound();
            }
            if (!state.Files.TryGetValue(Storage.Text(body, "ObsaDexFileId") ?? "", out var file))
            {
                return Results.UnprocessableEntity();
            }
            var publish = new Publish
            {
                DestinationId = destinationId,
                ParentId = parentId,
                FileId = file.Id,
                Title = file.Name,
                Url = Storage.ContentUrl(request, file),
                Order = Interlocked.Increment(ref order)
            };
            publishes[publish.Id] = publish;
            var job = new LibraryJob(Guid.NewGuid().ToString("N"), publish.Id, destination.Owner);
            jobs[job.Id] = job;
            return Results.Json(new { JobId = job.Id }, statusCode: StatusCodes.Status202Accepted);
        });

        // A job is done when it is next read.
        group.MapGet("/jobs/{jobId}", (string id, string jobId, HttpRequest request) =>
        {
            if (!jobs.TryGetValue(jobId, out var job) || job.Owner != state.Owner(id, request))
            {
                return Results.NotFound();
            }
            return Results.Json(new { job.Id, State = "Done", job.PublishId });
        });
    }
}

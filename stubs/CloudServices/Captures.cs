// Stand-in cloud (stands in for the ObsaDex captures service, under /api/v1/captures): a user's
// captures, each made from a stored file the user owns. "me" is the token's user.
namespace CloudServices;

public class Capture
{
    public string PublishId { get; } = Guid.NewGuid().ToString("N");
    public string Owner { get; set; }
    public string FileId { get; set; }
    public string Title { get; set; }
    public DateTime DateCreated { get; } = DateTime.UtcNow;
    public long Order { get; set; }
}

public static class Captures
{
    public static void Map(WebApplication app, CloudState state)
    {
        var captures = state.Captures;
        long order = 0;
        var group = app.MapGroup("/api/v1/captures").RequireToken(state);

        group.MapPost("/{id}/publishes", async (string id, HttpRequest request) =>
        {
            var owner = state.Owner(id, request);
            if (owner == null)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            var body = await System.Text.Json.JsonDocument.ParseAsync(request.Body);
            var fileIds = Storage.Property(body.RootElement, "PublishRequests").EnumerateArray()
                .Select(r => Storage.Property(r, "ObsaDexFileId").GetString()).ToList();
            if (fileIds.Count == 0 || fileIds.Any(f => !state.Files.TryGetValue(f, out var file) || file.Owner != owner))
            {
                return Results.UnprocessableEntity();
            }
            var jobs = fileIds.Select(fileId =>
            {
                var capture = new Capture { Owner = owner, FileId = fileId, Title = state.Files[fileId].Name, Order = Interlocked.Increment(ref order) };
                captures[capture.PublishId] = capture;
                return new { Id = Guid.NewGuid().ToString("N"), State = "Done", capture.PublishId };
            }).ToList();
            return Results.Json(new { Jobs = jobs }, statusCode: StatusCodes.Status202Accepted);
        });

        // Listed in the order they were made.
        group.MapGet("/{id}", (string id, int? startIndex, int? take, HttpRequest request) =>
        {
            var owner = state.Owner(id, request);
            if (owner == null)
            {
                return Results.StatusCode(StatusCodes.Status403Forbidden);
            }
            var page = captures.Values.Where(c => c.Owner == owner).OrderBy(c => c.Order).Skip(startIndex ?? 0).Take(take ?? int.MaxValue);
            return Results.Json(new { Publishes = page.Select(c => new { c.PublishId, c.Title, c.FileId, c.DateCreated }) });
        });

        group.MapGet("/{id}/publishes/{publishId}", (string id, string publishId, HttpRequest request) =>
        {
            if (!captures.TryGetValue(publishId, out var capture) || capture.Owner != state.Owner(id, request))
            {
                return Results.NotFound();
            }
            state.Files.TryGetValue(capture.FileId, out var file);
            return Results.Json(new
            {
                capture.PublishId,
                capture.Title,
                capture.FileId,
                capture.DateCreated,
                DateModified = capture.DateCreated,
                ContentUrl = file == null ? null : Storage.ContentUrl(request, file)
            });
        });

        group.MapDelete("/{id}/publishes/{publishId}", (string id, string publishId, HttpRequest request) =>
            captures.TryGetValue(publishId, out var capture) && capture.Owner == state.Owner(id, request) && captures.TryRemove(publishId, out _)
                ? Results.NoContent()
                : Results.NotFound());
    }
}

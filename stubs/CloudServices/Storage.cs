// Stand-in cloud (stands in for the ObsaDex storage service, under /v5): files in memory, uploaded
// in chunks and completed, copied, made from a URL, read back and deleted.
using System.Collections.Concurrent;
using System.Text.Json;

namespace CloudServices;

public class StoredFile
{
    public string Id { get; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; }
    public string Owner { get; set; }
    public string ParentId { get; set; }
    public string Type { get; set; }
    public string ContentType { get; set; }
    public byte[] Content { get; set; } = Array.Empty<byte>();
    public bool IsComplete { get; set; }
    public ConcurrentDictionary<long, byte[]> Chunks { get; } = new();
}

public static class Storage
{
    public static void Map(WebApplication app, CloudState state)
    {
        var files = state.Files;
        var v5 = app.MapGroup("/v5");

        // The content URL is what a browser reads, so it needs no token.
        v5.MapGet("/content/{id}", (string id) =>
            files.TryGetValue(id, out var file) ? Results.Bytes(file.Content, file.ContentType ?? "application/octet-stream") : Results.NotFound());

        var authorized = v5.MapGroup("/files").RequireToken(state);

        authorized.MapPost("", async (HttpRequest request) =>
        {
            var owner = state.Caller(request);
            var body = await JsonDocument.ParseAsync(request.Body);
            var existingId = Text(body, "ExistingFileId");
            var url = Text(body, "Destination");
            StoredFile file;
            if (existingId != null)
            {
                if (!files.TryGetValue(existingId, out var existing))
                {
                    return Results.NotFound();
                }
                file = new StoredFile { Name = existing.Name, ContentType = existing.ContentType, Content = existing.Content, IsComplete = existing.IsComplete };
            }
            else if (url != null)
            {
                byte[] content;
                try
                {
                    using var http = new HttpClient();
                    content = await http.GetByteArrayAsync(url);
                }
                catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is UriFormatException)
                {
                    return Results.UnprocessableEntity();
                }
                file = new StoredFile { Name = Text(body, "FileName"), ContentType = Text(body, "ContentType"), Content = content, IsComplete = true };
            }
            else if (Text(body, "DestinationId") != null)
            {
                var publish = state.FindPublish(Text(body, "DestinationId"), Text(body, "PublishId"));
                if (publish == null || !files.TryGetValue(publish.FileId, out var published))
                {
                    return Results.NotFound();
                }
                file = new StoredFile { Name = published.Name, ContentType = published.ContentType, Content = published.Content, IsComplete = true };
            }
            else
            {
                file = new StoredFile { Name = Text(body, "FileName") };
            }
            file.Owner = owner;
            files[file.Id] = file;
            return Results.Json(NewResult(request, file));
        });

        authorized.MapPost("/{parentId}/{type}", async (string parentId, string type, HttpRequest request) =>
        {
            if (!files.ContainsKey(parentId))
            {
                return Results.NotFound();
            }
            var body = await JsonDocument.ParseAsync(request.Body);
            var file = new StoredFile { Name = Text(body, "FileName"), ParentId = parentId, Type = type, Owner = state.Caller(request) };
            files[file.Id] = file;
            return Results.Json(NewResult(request, file));
        });

        authorized.MapPut("/{id}", async (string id, HttpRequest request) =>
        {
            if (!files.TryGetValue(id, out var file))
            {
                return Results.NotFound();
            }
            if (!request.HasFormContentType)
            {
                var body = await JsonDocument.ParseAsync(request.Body);
                file.Owner = Text(body, "FileOwner");
                return Results.Json(Metadata(request, file));
            }

            var form = await request.ReadFormAsync();
            foreach (var part in form.Files)
            {
                var index = part.Name == "chunkData" ? long.Parse(form["chunkIndex"]) : long.Parse(part.Name.Substring("chunkData.".Length));
                using var stream = new MemoryStream();
                await part.CopyToAsync(stream);
                file.Chunks[index] = stream.ToArray();
            }
            return Results.NoContent();
        });

        authorized.MapPost("/{id}/complete", async (string id, HttpRequest request) =>
        {
            if (!files.TryGetValue(id, out var file))
            {
                return Results.NotFound();
            }
            var body = await JsonDocument.ParseAsync(request.Body);
            var expected = Property(body.RootElement, "Chunks").EnumerateArray()
                .Select(c => (Index: Property(c, "Index").GetInt64(), Size: Property(c, "SizeInBytes").GetInt32()))
                .OrderBy(c => c.Index)
                .ToList();
            var missing = expected.Where(c => !file.Chunks.TryGetValue(c.Index, out var bytes) || bytes.Length != c.Size).ToList();
            if (missing.Count > 0)
            {
                return Results.Json(new { MissingChunks = missing.Select(c => new { c.Index, SizeInBytes = c.Size }) }, statusCode: StatusCodes.Status409Conflict);
            }
            file.Content = expected.SelectMany(c => file.Chunks[c.Index]).ToArray();
            file.IsComplete = true;
            file.Chunks.Clear();
            return Results.StatusCode(StatusCodes.Status201Created);
        });

        authorized.MapGet("/{id}", (string id, HttpRequest request) =>
            files.TryGetValue(id, out var file) ? Results.Json(Metadata(request, file)) : Results.NotFound());

        authorized.MapDelete("/{id}", (string id) =>
            files.TryRemove(id, out _) ? Results.StatusCode(StatusCodes.Status202Accepted) : Results.NotFound());
    }

    public static string ContentUrl(HttpRequest request, StoredFile file) =>
        $"{request.Scheme}://{request.Host}/v5/content/{file.Id}";

    private static object NewResult(HttpRequest request, StoredFile file) =>
        new { FileId = file.Id, FileUri = ContentUrl(request, file) };

    private static object Metadata(HttpRequest request, StoredFile file) => new
    {
        FileId = file.Id,
        FileName = file.Name,
        FileOwner = file.Owner,
        file.ParentId,
        ContentUri = ContentUrl(request, file),
        file.IsComplete
    };

    /// <summary>
    /// A JSON property by name, whatever its case.
    /// </summary>
    public static JsonElement Property(JsonElement element, string name) =>
        element.EnumerateObject().FirstOrDefault(p => string.Equals(p.Name, name, StringComparison.OrdinalIgnoreCase)).Value;

    public static string Text(JsonDocument body, string name)
    {
        var value = Property(body.RootElement, name);
        return value.ValueKind == JsonValueKind.String ? value.GetString() : null;
    }
}

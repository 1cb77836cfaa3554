// Stand-in cloud (stands in for the ObsaDex asset service, under /api/v2): collections and their
// assets in memory. Reads need no token; writes do.
using System.Collections.Concurrent;
using System.Text.Json;

namespace CloudServices;

public record AssetCollection(string Name, string Title, string Description);

public record Asset(string CollectionName, string Name, string Content, bool IsTextContent, DateTime StartDate, DateTime EndDate);

public static class Assets
{
    public static void Map(WebApplication app, CloudState state)
    {
        var collections = new ConcurrentDictionary<string, AssetCollection>();
        var assets = new ConcurrentDictionary<(string Collection, string Name), Asset>();
        var v2 = app.MapGroup("/api/v2");
        var writes = app.MapGroup("/api/v2").RequireToken(state);

        v2.MapGet("/collections", () => Results.Json(collections.Values.OrderBy(c => c.Name)));

        writes.MapPost("/collections", async (HttpRequest request) =>
        {
            var body = await JsonDocument.ParseAsync(request.Body);
            var collection = new AssetCollection(Storage.Text(body, "Name"), Storage.Text(body, "Title"), Storage.Text(body, "Description"));
            return collections.TryAdd(collection.Name, collection) ? Results.Ok() : Results.Conflict();
        });

        writes.MapDelete("/collections/{name}", (string name) =>
        {
            if (!collections.TryRemove(name, out _))
            {
                return Results.NotFound();
            }
            foreach (var key in assets.Keys.Where(k => k.Collection == name))
            {
                assets.TryRemove(key, out _);
            }
            return Results.Ok();
        });

        // filter is OData style: <field> eq '<value>'.
        v2.MapGet("/assets/{collection}", (string collection, string filter) =>
        {
            if (!collections.ContainsKey(collection))
            {
                return Results.NotFound();
            }
            var inCollection = assets.Values.Where(a => a.CollectionName == collection);
            if (!string.IsNullOrWhiteSpace(filter))
            {
                inCollection = inCollection.WhereEquals(filter);
                if (inCollection == null)
                {
                    return Results.BadRequest();
                }
            }
            return Results.Json(inCollection.OrderBy(a => a.Name));
        });

        v2.MapGet("/assets/{collection}/{key}", (string collection, string key) =>
            assets.TryGetValue((collection, key), out var asset) ? Results.Json(asset) : Results.NotFound());

        writes.MapPost("/assets", async (HttpRequest request) =>
        {
            var body = await JsonDocument.ParseAsync(request.Body);
            var asset = new Asset(
                Storage.Text(body, "CollectionName"),
                Storage.Text(body, "Name"),
                Storage.Text(body, "Content"),
                Storage.Property(body.RootElement, "IsTextContent").ValueKind == JsonValueKind.True,
                Presentation.DataContractDate(Storage.Text(body, "StartDate")) ?? DateTime.MinValue,
                Presentation.DataContractDate(Storage.Text(body, "EndDate")) ?? DateTime.MaxValue);
            if (!collections.ContainsKey(asset.CollectionName))
            {
                return Results.NotFound();
            }
            return assets.TryAdd((asset.CollectionName, asset.Name), asset) ? Results.Json(asset) : Results.Conflict();
        });

        writes.MapDelete("/assets/{collection}/{key}", (string collection, string key) =>
            assets.TryRemove((collection, key), out _) ? Results.Ok() : Results.NotFound());
    }
}

// Stand-in cloud (stands in for the ObsaDex web-project service, under /v2/projects): projects in
// memory, each with an ETag that changes on every write.
using System.Collections.Concurrent;
using System.Text.Json;

namespace CloudServices;

public class Project
{
    public string Id { get; } = Guid.NewGuid().ToString("N");
    public string Name { get; set; }
    public string Owner { get; set; }
    public string ProjectFileId { get; } = Guid.NewGuid().ToString("N");
    public JsonElement? ProjectFileData { get; set; }
    public DateTime DateCreated { get; } = DateTime.UtcNow;
    public DateTime DateModified { get; set; } = DateTime.UtcNow;
    public string Uri { get; set; }
    public string Thumbnail { get; set; }
    public string OutputId { get; set; }
    public string ServerUrl { get; set; }
    public string PublishState { get; set; } = "Unpublished";
    public string ETag { get; set; } = NewETag();

    public static string NewETag() => "\"" + Guid.NewGuid().ToString("N") + "\"";

    public void Written()
    {
        DateModified = DateTime.UtcNow;
        ETag = NewETag();
    }
}

public static class Projects
{
    public static void Map(WebApplication app, CloudState state)
    {
        var projects = new ConcurrentDictionary<string, Project>();
        var group = app.MapGroup("/v2/projects").RequireToken(state);

        IResult Answer(HttpResponse response, Project project, int status = StatusCodes.Status200OK)
        {
            response.Headers.ETag = project.ETag;
            return Results.Json(project, statusCode: status);
        }

        group.MapPost("", async (HttpRequest request, HttpResponse response) =>
        {
            var body = await JsonDocument.ParseAsync(request.Body);
            var project = new Project
            {
                Name = Storage.Text(body, "Name"),
                Owner = Storage.Text(body, "Owner") ?? state.Caller(request),
                ProjectFileData = Data(body),
                ServerUrl = Storage.Text(body, "ServerUrl")
            };
            project.Uri = $"{request.Scheme}://{request.Host}/v2/projects/{project.Id}";
            project.OutputId = project.Id + "-output";
            project.Thumbnail = project.Uri + "/thumbnail";
            projects[project.Id] = project;
            return Answer(response, project, StatusCodes.Status201Created);
        });

        group.MapGet("/{id}", (string id, HttpResponse response) =>
            projects.TryGetValue(id, out var project) ? Answer(response, project) : Results.NotFound());

        // OData: $top, $skip, and a $filter of the form <field> eq '<value>'.
        group.MapGet("", (HttpRequest request) =>
        {
            IEnumerable<Project> found = projects.Values.OrderBy(p => p.DateCreated);
            var filter = request.Query["$filter"].ToString();
            if (!string.IsNullOrWhiteSpace(filter))
            {
                found = found.WhereEquals(filter);
                if (found == null)
                {
                    return Results.BadRequest();
                }
            }
            if (int.TryParse(request.Query["$skip"], out var skip))
            {
                found = found.Skip(skip);
            }
            if (int.TryParse(request.Query["$top"], out var top))
            {
                found = found.Take(top);
            }
            return Results.Json(new { value = found.ToList() });
        });

        // If-Match is "*" or the ETag the caller read; a stale one is refused.
        group.MapPut("/{id}", async (string id, HttpRequest request, HttpResponse response) =>
        {
            if (!projects.TryGetValue(id, out var project))
            {
                return Results.NotFound();
            }
            var ifMatch = request.Headers.IfMatch.ToString();
            if (ifMatch != "*" && ifMatch != project.ETag)
            {
                return Results.StatusCode(StatusCodes.Status412PreconditionFailed);
            }
            var body = await JsonDocument.ParseAsync(request.Body);
            project.Name = Storage.Text(body, "Name") ?? project.Name;
            project.Owner = Storage.Text(body, "Owner") ?? project.Owner;
            project.ProjectFileData = Data(body) ?? project.ProjectFileData;
            project.Written();
            return Answer(response, project);
        });

        group.MapPut("/{id}/title", async (string id, HttpRequest request, HttpResponse response) =>
        {
            if (!projects.TryGetValue(id, out var project))
            {
                return Results.NotFound();
            }
            project.Name = Storage.Text(await JsonDocument.ParseAsync(request.Body), "Title");
            project.Written();
            return Answer(response, project);
        });

        group.MapDelete("/{id}", (string id) => projects.TryRemove(id, out _) ? Results.NoContent() : Results.NotFound());
    }

    private static JsonElement? Data(JsonDocument body)
    {
        var data = Storage.Property(body.RootElement, "ProjectFileData");
        return data.ValueKind == JsonValueKind.Undefined || data.ValueKind == JsonValueKind.Null ? null : data.Clone();
    }
}

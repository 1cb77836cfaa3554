// Stand-in cloud (stands in for the ObsaDex quiz service, under /api/v2/assessment): quizzes made
// through the API, plus one seeded quiz with responses and views.
using System.Collections.Concurrent;
using System.Text.Json;

namespace CloudServices;

public class Quiz
{
    public string Id { get; set; } = Guid.NewGuid().ToString("N");
    public string Title { get; set; }
    public string Email { get; set; }
    public string StorageMediaId { get; set; }
    public string ShareUrl { get; set; }
    public string EmbedUrl { get; set; }
    public string Owner { get; set; }
    public DateTime CreateDate { get; set; } = DateTime.UtcNow;
    public string MultiplexingHint { get; set; }
    public bool Deleted { get; set; }
    public JsonElement? Responses { get; set; }
    public List<QuizView> Views { get; set; } = new();
    public TimeSpan MediaDuration { get; set; }
}

public record QuizView(string ObsaDexId, string FirstName, string LastName, decimal PercentViewed, int ViewCount);

public static class Quizzes
{
    public static void Map(WebApplication app, CloudState state)
    {
        var quizzes = state.Quizzes;
        foreach (var seeded in state.Seed.Quizzes)
        {
            quizzes[seeded.Id] = seeded;
        }
        var group = app.MapGroup("/api/v2/assessment").RequireToken(state);
        // A 404 carries a JSON body; a "code" in it says the quiz was there and has been deleted.
        var notFound = Results.Json(new { message = "No such assessment" }, statusCode: StatusCodes.Status404NotFound);

        group.MapPost("", async (HttpRequest request) =>
        {
            var body = await JsonDocument.ParseAsync(request.Body);
            var quiz = new Quiz
            {
                Title = Storage.Text(body, "Title"),
                Email = Storage.Text(body, "Email"),
                StorageMediaId = Storage.Text(body, "StorageMediaId"),
                ShareUrl = Storage.Text(body, "ShareUrl"),
                EmbedUrl = Storage.Text(body, "EmbedUrl"),
                Owner = state.Caller(request),
                MultiplexingHint = request.Headers["tscmultiplexinghint"].FirstOrDefault()
            };
            quizzes[quiz.Id] = quiz;
            return Results.Json(new { quiz.Id, EditUrl = Url(request, quiz, "edit"), ResultsUrl = Url(request, quiz, "results") }, statusCode: StatusCodes.Status201Created);
        });

        group.MapGet("/{id}", (string id, HttpRequest request) => Live(quizzes, id) is { } quiz
            ? Results.Json(new
            {
                quiz.Id,
                quiz.Title,
                quiz.Email,
                ObsaDexId = quiz.Owner,
                quiz.CreateDate,
                HasBeenPublished = false,
                EditUrl = Url(request, quiz, "edit"),
                ResultsUrl = Url(request, quiz, "results"),
                MediaUrl = quiz.ShareUrl,
                CanEdit = quiz.Owner == state.Caller(request)
            })
            : notFound);

        group.MapPut("/{id}", async (string id, HttpRequest request) =>
        {
            if (Live(quizzes, id) is not { } quiz)
            {
                return notFound;
            }
            quiz.Owner = (await JsonDocument.ParseAsync(request.Body)).RootElement.GetString();
            return Results.Ok();
        });

        group.MapDelete("/{id}", (string id) =>
        {
            if (!quizzes.TryGetValue(id, out var quiz))
            {
                return notFound;
            }
            if (quiz.Deleted)
            {
                return Results.Json(new { code = "AssessmentDeleted", message = "The assessment has been deleted" }, statusCode: StatusCodes.Status404NotFound);
            }
            quiz.Deleted = true;
            return Results.NoContent();
        });

        group.MapGet("/{id}/responses", (string id) => Live(quizzes, id) is { } quiz
            ? Results.Json(quiz.Responses ?? JsonDocument.Parse("[]").RootElement)
            : notFound);

        group.MapGet("/{id}/reports/analytics", (string id) => Live(quizzes, id) is { } quiz
            ? Results.Json(new
            {
                UsersWithCompleteView = quiz.Views.Where(v => v.PercentViewed >= 100),
                UsersWithAnyView = quiz.Views.Where(v => v.ViewCount > 0),
                MediaDuration = quiz.MediaDuration.ToString()
            })
            : notFound);
    }

    private static Quiz Live(ConcurrentDictionary<string, Quiz> quizzes, string id) =>
        quizzes.TryGetValue(id, out var quiz) && !quiz.Deleted ? quiz : null;

    private static string Url(HttpRequest request, Quiz quiz, string page) =>
        $"{request.Scheme}://{request.Host}/quiz/{quiz.Id}/{page}";
}

// The example: signs in, publishes a capture, makes a presentation and lists the captures, against
// the cloud at the given URL (the stand-in by default).
// Usage: dotnet run --project example -- [baseUrl] [email] [password]
using ObsaDex.CloudServices.Api.Clients.Presentation;
using ObsaDex.CloudServices.Api.Models;
using SharedLibrary.Product.Services.Captures;
using SharedLibrary.Product.Services.Configuration;

// Trailing slashes are trimmed so that "/" can be appended below without doubling it.
var baseUrl = args.Length > 0 ? args[0].TrimEnd('/') : "http://127.0.0.1:5080";
var email = args.Length > 1 ? args[1] : "ann@example.test";
var password = args.Length > 2 ? args[2] : "ann-password";

try
{
    var configuration = new ServerConfiguration("product-client", "product-secret", "MarketplaceApi");
    configuration.SetUsernameAndPassword(email, password);
    configuration.SetBaseUrls(baseUrl + "/", baseUrl, baseUrl + "/");

    // The presentation client is configured apart from the ServerConfiguration, reusing its
    // storage URL, client id, secret and token server URL.
    var presentations = new PresentationClient(new PresentationConfig(baseUrl, configuration.StorageBaseUrl,
        configuration.ClientId, configuration.ClientSecret, null, configuration.StsBaseUrl));
    presentations.ConfigureUser(email, password);
    var profile = presentations.ValidateUserAndGetProfile();
    Console.WriteLine($"Signed in as {profile.Email} ({profile.ObsaDexId})");

    // Its base picks the token provider from this configuration: the password grant when it
    // carries a user name.
    var captures = new CapturesClient(configuration);
    var note = Path.Combine(Path.GetTempPath(), "example-note.txt");
    // Timestamped content, so each run uploads a different note.
    File.WriteAllText(note, "Hello from the example, " + DateTime.UtcNow.ToString("u"));
    // Prints the publish id; the temp file stays, since PublishCapture does not ask for deletion.
    Console.WriteLine("Published capture: " + captures.PublishCapture("note.txt", note));

    var video = Path.Combine(Path.GetTempPath(), "example-video.mp4");
    // 64 KiB of zero bytes, enough to exercise the upload.
    File.WriteAllBytes(video, new byte[64 * 1024]);
    var presentation = presentations.CreatePresentationDefaultPrivacy("Example video");
    var uploaded = presentation.StorageClient.Upload(video);
    // The uploaded file's id becomes the video id of the completed presentation.
    presentation.Complete(new MediaInfo { VideoId = uploaded.Id, Title = "Example video" });
    Console.WriteLine("Presentation: " + presentations.GetPresentation(presentation.Share.Hash).Share.Url);

    Console.WriteLine("Captures:");
    // Paging is given as strings, as ListCaptures takes it: 10 items from index 0.
    foreach (var capture in captures.ListCaptures("10", "0"))
    {
        Console.WriteLine($"  {capture.PublishId}  {capture.Title}  {capture.DateCreated:u}");
    }
    // With top-level statements, the returned value is the exit code: 0 here, 1 after any
    // exception.
    return 0;
}
catch (Exception e)
{
    Console.Error.WriteLine("Failed: " + e.Message);
    return 1;
}

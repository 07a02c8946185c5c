// Replacement for the JalnoTec back-end (which can't be had): answers what the app calls,
// computing each answer from the request and the small data in appsettings.json.
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;

var builder = WebApplication.CreateBuilder(args);
var app = builder.Build();
var settings = app.Configuration;
var root = AppContext.BaseDirectory;

string Base(HttpRequest request) => $"{request.Scheme}://{request.Host}/";

// Body: the (brand, version, platform) tuple the app sends, as Item1..Item3.
app.MapPost("/api/v1/config/appsettings", async (HttpRequest request) =>
{
    var body = await JsonNode.ParseAsync(request.Body);
    var version = (string)body?["Item2"] ?? "";
    var supported = Version.TryParse(version, out var v) && v >= Version.Parse(settings["MinimumVersion"]);
    var properties = new Dictionary<string, string>
    {
        ["supported"] = supported ? "1" : "0",
        ["message"] = supported ? "" : settings["UnsupportedMessage"],
        ["offlineappurl"] = Base(request) + "offline/version.json"
    };
    return Results.Json(new { Data = new[] { new { Url = Base(request), Properties = properties } } },
        new System.Text.Json.JsonSerializerOptions());
});

// Body: {member_no, commonword}; a known member with the right word gets its id and a key.
app.MapPost("/api/v1/account/decyptLegacyCredential", async (HttpRequest request) =>
{
    var body = await JsonNode.ParseAsync(request.Body);
    var member = (string)body?["member_no"] ?? "";
    var word = (string)body?["commonword"] ?? "";
    if (settings[$"Members:{member}"] != word || word == "")
    {
        return Results.Unauthorized();
    }
    var key = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(member + ":" + word)));
    return Results.Json(new { Data = new { UserId = member, Key = key } },
        new System.Text.Json.JsonSerializerOptions());
});

app.MapGet("/offline/version.json", (HttpRequest request) => Results.Json(new
{
    Version = settings["OfflineVersion"],
    PackageUrl = Base(request) + "offline/package.zip"
}, new System.Text.Json.JsonSerializerOptions()));

// The offline package: the files of offline-site, zipped.
app.MapGet("/offline/package.zip", () =>
{
    var zip = new MemoryStream();
    ZipFile.CreateFromDirectory(Path.Combine(root, "offline-site"), zip);
    return Results.Bytes(zip.ToArray(), "application/zip");
});

// Crash traces that 001_Com's trace library sends (its G.URL), each shown on the console.
app.MapPost("/trace", async (HttpRequest request) =>
{
    var form = await request.ReadFormAsync();
    Console.WriteLine($"trace from {form["package_name"]} {form["package_version"]} ({form["phone_model"]}, Android {form["android_version"]}): {form["stacktrace"]}");
    return Results.Ok();
});

// The web site the app loads, with assets/app.config.json ({appVersion}).
app.UseDefaultFiles(new DefaultFilesOptions { FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(Path.Combine(root, "site")) });
app.UseStaticFiles(new StaticFileOptions { FileProvider = new Microsoft.Extensions.FileProviders.PhysicalFileProvider(Path.Combine(root, "site")) });

app.Run();

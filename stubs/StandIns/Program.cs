// Stand-ins for the outside services IxteLix Web calls, on loopback only:
//   POST /v4/time-filter/postcodes  TravelTime's postcodes API: driving times worked from the great-circle
//                                   distance at a fixed average speed over the postcodes of data/postcodes.json
//   GET  /v3/poi/                   Open Charge Map's POI JSON: the charge points of data/chargers.json
//   GET  /customsearch/v1           Google's Custom Search JSON API: the articles of data/articles.json
//   SMTP on 127.0.0.1:2525          a mail server that keeps each message it receives as a text file
//                                   (To, Subject, decoded body) in the folder given by --mail-folder
using System.Net;
using System.Text.Json;
using System.Text.Json.Nodes;
using SmtpServer;


var mailFolder = args.SkipWhile(arg => arg != "--mail-folder").Skip(1).FirstOrDefault() ?? Path.Combine(AppContext.BaseDirectory, "mail");
Directory.CreateDirectory(mailFolder);

var app = WebApplication.Create(new[] { "--urls", "http://127.0.0.1:5080" });
JsonArray ReadData(string name) => JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "data", name))).AsArray();
const double AverageSpeedKmPerHour = 40;

app.MapPost("/v4/time-filter/postcodes", async (HttpRequest request) =>
{
    // Any non-empty header values pass here, while the public API checks them against a registered
    // account.
    if (string.IsNullOrEmpty(request.Headers["X-Application-Id"]) || string.IsNullOrEmpty(request.Headers["X-Api-Key"]))
    {
        return Results.Json(new { error = "X-Application-Id and X-Api-Key are required" }, statusCode: 401);
    }
    var body = JsonNode.Parse(await new StreamReader(request.Body).ReadToEndAsync());
    var postcodes = ReadData("postcodes.json");
    var results = new JsonArray();
    foreach (var search in body["departure_searches"].AsArray())
    {
        var lat = (double)search["coords"]["lat"];
        var lng = (double)search["coords"]["lng"];
        var limit = (int)search["travel_time"];
        var found = new JsonArray();
        foreach (var postcode in postcodes)
        {
            var seconds = (int)Math.Round(Distance(lat, lng, (double)postcode["lat"], (double)postcode["lng"]) / AverageSpeedKmPerHour * 3600);
            if (seconds <= limit)
            {
                found.Add(new JsonObject { ["code"] = (string)postcode["code"], ["properties"] = new JsonArray(new JsonObject { ["travel_time"] = seconds }) });
            }
        }
        results.Add(new JsonObject { ["search_id"] = (string)search["id"], ["postcodes"] = found });
    }
    return Results.Json(new JsonObject { ["results"] = results });
});

// Only countrycode and maxresults are read here; other query parameters, which the public API uses
// to filter results, are ignored.
app.MapGet("/v3/poi/", (string countrycode, int? maxresults) =>
{
    var points = ReadData("chargers.json")
        .Where(point => countrycode == null || string.Equals((string)point["AddressInfo"]["Country"]["ISOCode"], countrycode, StringComparison.OrdinalIgnoreCase))
        .Take(maxresults ?? 100)
        .Select(point => point.DeepClone());
    return Results.Json(new JsonArray(points.ToArray()));
});

app.MapGet("/customsearch/v1", (string cx, string key, string q, string sort) =>
{
    if (string.IsNullOrEmpty(cx) || string.IsNullOrEmpty(key))
    {
        return Results.Json(new { error = new { code = 400, message = "cx and key are required" } }, statusCode: 400);
    }
    var words = (q ?? string.Empty).ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    // An article matches only when every query word appears whole in its title or description,
    // with no relevance ranking as the public API applies.
    var articles = ReadData("articles.json")
        .Where(article => words.All(word => ((string)article["title"] + " " + (string)article["description"]).ToLowerInvariant()
            .Split(new[] { ' ', ',', '.', ':', ';', '-', '\'' }, StringSplitOptions.RemoveEmptyEntries).Contains(word)));
    if (sort == "date:d")
    {
        articles = articles.OrderByDescending(article => (string)article["date"]);
    }
    // Every match is returned in one response, whereas the public API gives at most ten items per
    // request.
    var items = articles.Select(article => (JsonNode)new JsonObject
    {
        ["title"] = (string)article["title"],
        ["link"] = (string)article["link"],
        ["pagemap"] = new JsonObject
        {
            ["metatags"] = new JsonArray(new JsonObject
            {
                ["og:title"] = (string)article["title"],
                ["og:description"] = (string)article["description"],
                ["og:url"] = (string)article["link"]
            })
        }
    }).ToArray();
    return Results.Json(new JsonObject { ["items"] = new JsonArray(items) });
});

var smtpOptions = new SmtpServerOptionsBuilder()
    .ServerName("localhost")
    .Endpoint(builder => builder.Endpoint(new IPEndPoint(IPAddress.Loopback, 2525)))
    .Build();
var smtpServices = new SmtpServer.ComponentModel.ServiceProvider();
smtpServices.Add(new FolderMessageStore(mailFolder));
var smtpServer = new SmtpServer.SmtpServer(smtpOptions, smtpServices);
_ = smtpServer.StartAsync(app.Lifetime.ApplicationStopping);

app.Run();

static double Distance(double lat1, double lng1, double lat2, double lng2)
{
    const double EarthRadiusKm = 6371;
    double Radians(double degrees) => degrees * Math.PI / 180;
    var a = Math.Pow(Math.Sin(Radians(lat2 - lat1) / 2), 2) +
            Math.Cos(Radians(lat1)) * Math.Cos(Radians(lat2)) * Math.Pow(Math.Sin(Radians(lng2 - lng1) / 2), 2);
    return 2 * EarthRadiusKm * Math.Asin(Math.Sqrt(a));
}

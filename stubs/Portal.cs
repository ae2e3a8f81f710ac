// Stand-in for the maker's server, for running Bolt Reporter on this machine: it takes the
// position reports (GET /?id=…&lat=…) and answers the portal API (/api/status, /api/version).
// Accounts come from a JSON file; positions are kept in memory. Listens on 127.0.0.1 only.
// Run from the repository root: dotnet run stubs/Portal.cs -- [--port 5055]
//     [--accounts stubs/accounts.json] [--latest-version 1.2.3]
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

int port = 5055;
string accountsPath = Path.Combine("stubs", "accounts.json");
string? latestVersion = null;
for (int i = 0; i + 1 < args.Length; i += 2)
{
    switch (args[i])
    {
        case "--port": port = int.Parse(args[i + 1], CultureInfo.InvariantCulture); break;
        case "--accounts": accountsPath = args[i + 1]; break;
        case "--latest-version": latestVersion = args[i + 1]; break;
        default: Console.Error.WriteLine($"Unknown option {args[i]}"); return 2;
    }
}

var accounts = JsonNode.Parse(File.ReadAllText(accountsPath))!.AsObject();
var lastPositions = new Dictionary<string, (string Lat, string Lon)>();

using var listener = new HttpListener();
listener.Prefixes.Add($"http://127.0.0.1:{port}/");
listener.Start();
Console.WriteLine($"Portal stand-in on http://127.0.0.1:{port}/ with {accounts.Count} accounts from {accountsPath}");

while (true)
{
    var context = listener.GetContext();
    var request = context.Request;
    int status;
    string body = "";
    string path = request.Url!.AbsolutePath;

    if (path == "/")
    {
        status = HandleReport(request.QueryString);
    }
    else if (path == "/api/status")
    {
        string auth = request.Headers["Authorization"] ?? "";
        string token = auth.StartsWith("Bearer ") ? auth.Substring(7).Trim() : "";
        if (accounts[token] is JsonObject account)
        {
            var result = new JsonObject
            {
                ["username"] = (string?)account["username"],
                ["nwsOffice"] = (string?)account["nwsOffice"],
                ["phoneNumber"] = (string?)account["phoneNumber"],
                ["phoneNote"] = (string?)account["phoneNote"]
            };
            if (lastPositions.TryGetValue(token, out var position))
            {
                result["latitude"] = position.Lat;
                result["longitude"] = position.Lon;
            }
            if (latestVersion != null)
            {
                result["latestVersion"] = latestVersion;
            }
            status = 200;
            body = result.ToJsonString();
        }
        else
        {
            status = 401;
        }
    }
    else if (path == "/api/version")
    {
        var result = new JsonObject();
        if (latestVersion != null)
        {
            result["latestVersion"] = latestVersion;
        }
        status = 200;
        body = result.ToJsonString();
    }
    else
    {
        status = 404;
    }

    Console.WriteLine($"{request.HttpMethod} {request.Url.PathAndQuery} -> {status}");
    context.Response.StatusCode = status;
    byte[] bytes = Encoding.UTF8.GetBytes(body);
    context.Response.ContentType = "application/json";
    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
    context.Response.Close();
}

int HandleReport(System.Collections.Specialized.NameValueCollection query)
{
    string id = query["id"] ?? "";
    if (!accounts.ContainsKey(id))
    {
        return 404;
    }

    string? lat = query["lat"], lon = query["lon"];
    if (!double.TryParse(lat, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
        || !double.TryParse(lon, NumberStyles.Float, CultureInfo.InvariantCulture, out _)
        || !long.TryParse(query["timestamp"], NumberStyles.Integer, CultureInfo.InvariantCulture, out long timestamp))
    {
        return 400;
    }

    lastPositions[id] = (lat!, lon!);
    var time = DateTimeOffset.FromUnixTimeSeconds(timestamp).UtcDateTime;
    Console.WriteLine($"REPORT id={id} lat={lat} lon={lon} time={time:yyyy-MM-dd HH:mm:ss}Z batt={query["batt"]} charge={query["charge"]}");
    return 200;
}

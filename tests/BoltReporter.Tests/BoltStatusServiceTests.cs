/*
 * Tests BoltStatusService against a local HTTP peer whose handler, Portal, answers /api/version to
 * anyone. It answers the status only for the bearer token bolt-0123abcd and refuses any other with
 * 401.
 */
using System.Net.Http;
using Xunit;

namespace BoltReporter.Tests;

public class BoltStatusServiceTests
{
    private static (int, string) Portal(System.Net.HttpListenerRequest request)
    {
        if (request.Url.AbsolutePath == "/api/version")
        {
            return (200, "{\"latestVersion\": \"1.2.3\"}");
        }

        if (request.Headers["Authorization"] != "Bearer bolt-0123abcd")
        {
            return (401, "");
        }

        return (200, "{\"username\": \"storm.spotter\", \"latitude\": \"35.2226\", \"longitude\": \"-97.4395\", " +
                     "\"nwsOffice\": \"OUN\", \"phoneNumber\": \"405-555-0134\", \"latestVersion\": \"1.0.1\"}");
    }

    [Fact]
    public async Task FetchesTheAccountForTheToken()
    {
        using var portal = new HttpPeer(Portal);

        // This base URL ends in a slash and the later ones don't, so both forms reach the same
        // paths.
        var status = await new BoltStatusService().FetchStatusAsync(portal.BaseUrl + "api/", "bolt-0123abcd");

        Assert.Equal("storm.spotter", status!.Username);
        Assert.Equal("35.2226", status.Latitude);
        Assert.Equal("-97.4395", status.Longitude);
        Assert.Equal("OUN", status.NwsOffice);
        Assert.Equal("405-555-0134", status.PhoneNumber);
        // The peer's JSON has no phoneNote, so it stays null.
        Assert.Null(status.PhoneNote);
        Assert.Equal("1.0.1", status.LatestVersion);
    }

    [Fact]
    public async Task NoTokenAsksNothingAndARefusedTokenThrows()
    {
        using var portal = new HttpPeer(Portal);
        var service = new BoltStatusService();

        Assert.Null(await service.FetchStatusAsync(portal.BaseUrl + "api", null));
        Assert.Empty(portal.Requests);
        // The 401 for an unknown token makes EnsureSuccessStatusCode throw HttpRequestException.
        await Assert.ThrowsAsync<HttpRequestException>(() => service.FetchStatusAsync(portal.BaseUrl + "api", "bolt-89ef4567"));
    }

    [Fact]
    public async Task FetchesTheLatestVersion()
    {
        using var portal = new HttpPeer(Portal);

        Assert.Equal("1.2.3", await new BoltStatusService().FetchLatestVersionAsync(portal.BaseUrl + "api", null));
        // With a null token, even the version request carries no Authorization header.
        Assert.Null(portal.Requests.Single().Headers["Authorization"]);
    }
}

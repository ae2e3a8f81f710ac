/*
 * Calls the portal API over HTTP and turns its JSON answer into a BoltStatusResult.
 * FetchStatusAsync asks {baseUrl}/status with the device token as a Bearer header, and makes no
 * call when the token is null. FetchLatestVersionAsync asks {baseUrl}/version with or without a
 * token and keeps only LatestVersion. Both go through GetAsync and one shared static HttpClient,
 * and JSON names match properties case-insensitively, so "latestVersion" fills LatestVersion.
 */
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;

namespace BoltReporter;

/// <summary>ポータルAPIのアカウント情報</summary>
public class BoltStatusResult
{
    public string? Username { get; set; }
    public string? Latitude { get; set; }
    public string? Longitude { get; set; }
    public string? NwsOffice { get; set; }
    public string? PhoneNumber { get; set; }
    public string? PhoneNote { get; set; }
    public string? LatestVersion { get; set; }
}

/// <summary>
/// ポータルAPI（{baseUrl}/status, {baseUrl}/version）の呼び出し
/// </summary>
public class BoltStatusService
{
    private static readonly HttpClient HttpClient = new();
    private static readonly JsonSerializerOptions JsonOptions = new() { PropertyNameCaseInsensitive = true };

    public async Task<BoltStatusResult?> FetchStatusAsync(string baseUrl, string? token)
    {
        // Without a token there is no account to ask about, so no request is made.
        if (token == null)
        {
            return null;
        }

        return await GetAsync(baseUrl, "status", token).ConfigureAwait(false);
    }

    public async Task<string?> FetchLatestVersionAsync(string baseUrl, string? token)
    {
        var result = await GetAsync(baseUrl, "version", token).ConfigureAwait(false);
        // Null when the answer has no latestVersion or the body is the JSON literal null.
        return result?.LatestVersion;
    }

    private static async Task<BoltStatusResult?> GetAsync(string baseUrl, string path, string? token)
    {
        // TrimEnd keeps one slash between base and path, so "…/api/" and "…/api" both give
        // "…/api/status".
        using var request = new HttpRequestMessage(HttpMethod.Get, $"{baseUrl.TrimEnd('/')}/{path}");
        if (token != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        }

        using var response = await HttpClient.SendAsync(request).ConfigureAwait(false);
        // A non-success status throws, so the caller logs it and clears its fields.
        response.EnsureSuccessStatusCode();
        string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
        // Fields absent from the JSON stay null; PhoneNote does in the tests.
        return JsonSerializer.Deserialize<BoltStatusResult>(body, JsonOptions);
    }
}

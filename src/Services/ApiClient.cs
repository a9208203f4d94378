/*
 * Wraps an HttpClient for a JSON web API. The constructor takes the base URL from its argument,
 * else the BELRETRA_API_URL environment variable, else DefaultBaseUrl, and derives the site origin
 * from it. Each endpoint method sends a GET or POST relative to that base and hands the response
 * to Unwrap, which returns the envelope's Data or throws ApiException. A token passed to UseToken
 * sits in the default headers and goes out on every later request until ClearToken; LoginAsync
 * returns a TokenResponse but does not install it.
 */
using System.Net.Http.Json;
using System.Net.Http.Headers;
using System.Text.Json;
using BelreTra.App.Models;
namespace BelreTra.App.Services;
public sealed class ApiClient
{
    public const string DefaultBaseUrl = "https://service.example/api/v1";
    private readonly HttpClient _http;
    private string? _token;
    public string SiteOrigin { get; }
    public ApiClient(string? baseUrl = null)
    {
        baseUrl ??= Environment.GetEnvironmentVariable("BELRETRA_API_URL") ?? DefaultBaseUrl;
        SiteOrigin = NormalizeSiteOrigin(baseUrl);
        var handler = new HttpClientHandler
        {
            SslProtocols = System.Security.Authentication.SslProtocols.Tls12 | System.Security.Authentication.SslProtocols.Tls13,
            AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate,
        };
        // Only when PinnedSpkiSha256 has entries does its callback check server certificates;
        // otherwise the handler's default validation applies.
        if (Tuples.PinnedCertificateValidator.PinnedSpkiSha256.Length > 0)
            handler.ServerCertificateCustomValidationCallback = Tuples.PinnedCertificateValidator.ValidateServerCertificate;
        // The trailing slash makes relative paths such as "vpn/account" append to the base path
        // instead of replacing its last segment.
        _http = new HttpClient(handler) { BaseAddress = new Uri(baseUrl.TrimEnd('/') + "/"), Timeout = TimeSpan.FromSeconds(30) };
        _http.DefaultRequestHeaders.UserAgent.ParseAdd(Security.RequestRedaction.AppUserAgent);
    }
    public bool HasToken => !string.IsNullOrEmpty(_token);
    public void UseToken(string token) { _token = token; _http.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", token); }
    public void ClearToken() { _token = null; _http.DefaultRequestHeaders.Authorization = null; }
    /// <summary>
    /// A base ending in "/api/v1/" first loses the trailing slash, then the "/api/v1" suffix in any
    /// letter case, leaving the bare origin.
    /// </summary>
    private static string NormalizeSiteOrigin(string baseUrl)
    {
        var trimmed = baseUrl.TrimEnd('/');
        const string apiSuffix = "/api/v1";
        if (trimmed.EndsWith(apiSuffix, StringComparison.OrdinalIgnoreCase))
            trimmed = trimmed[..^apiSuffix.Length];
        return trimmed.TrimEnd('/');
    }
    /// <summary>
    /// Blank input gives the origin and absolute URLs come back as parsed; a relative "/help" or
    /// "help" becomes origin + "/help".
    /// </summary>
    public string ResolveSiteUrl(string pathOrUrl)
    {
        if (string.IsNullOrWhiteSpace(pathOrUrl)) return SiteOrigin;
        if (Uri.TryCreate(pathOrUrl, UriKind.Absolute, out var abs)) return abs.ToString();
        return SiteOrigin + "/" + pathOrUrl.TrimStart('/');
    }
    /// <summary>
    /// Web defaults use camelCase property names and case-insensitive matching.
    /// </summary>
    private static readonly JsonSerializerOptions Json = new(JsonSerializerDefaults.Web);
    private async Task<T> Unwrap<T>(HttpResponseMessage resp)
    {
        var body = await resp.Content.ReadFromJsonAsync<ApiEnvelope<T>>(Json).ConfigureAwait(false)
            ?? throw new ApiException("Empty response");
        // The body is read before the status is checked, so error responses need a JSON envelope
        // too. Without an error text the message is the status code, e.g. "API 404".
        if (!resp.IsSuccessStatusCode || body.Error != null)
            throw new ApiException(body.Error ?? $"API {(int)resp.StatusCode}");
        // Even a successful status throws when Data is null.
        if (body.Data == null) throw new ApiException("Missing data");
        return body.Data;
    }
    public async Task<TokenResponse> LoginAsync(string email, string password)
    {
        var resp = await _http.PostAsJsonAsync("auth/login", new { email, password, deviceName = "Windows-" + Environment.MachineName }, Json).ConfigureAwait(false);
        return await Unwrap<TokenResponse>(resp).ConfigureAwait(false);
    }

    public async Task<Account> GetAccountAsync()
    {
        var resp = await _http.GetAsync("vpn/account").ConfigureAwait(false);
        return await Unwrap<Account>(resp).ConfigureAwait(false);
    }

    public async Task<Usage> GetUsageAsync()
    {
        var resp = await _http.GetAsync("vpn/usage").ConfigureAwait(false);
        return await Unwrap<Usage>(resp).ConfigureAwait(false);
    }

    public async Task<List<Device>> GetDevicesAsync()
    {
        var resp = await _http.GetAsync("vpn/devices").ConfigureAwait(false);
        return await Unwrap<List<Device>>(resp).ConfigureAwait(false);
    }

    public async Task<Device> CreateDeviceAsync(string name)
    {
        var resp = await _http.PostAsJsonAsync("vpn/devices", new { name, platform = "windows", osVersion = Environment.OSVersion.VersionString }, Json).ConfigureAwait(false);
        return await Unwrap<Device>(resp).ConfigureAwait(false);
    }

    public async Task<List<ServerLocation>> GetServersAsync()
    {
        var resp = await _http.GetAsync("vpn/servers").ConfigureAwait(false);
        return await Unwrap<List<ServerLocation>>(resp).ConfigureAwait(false);
    }

    public async Task<string> GetWireGuardConfigAsync(int deviceId, string? hostname = null)
    {
        // A dictionary lets hostname be left out entirely when blank, rather than sent as null.
        var body = new Dictionary<string, object?> { ["deviceId"] = deviceId };
        if (!string.IsNullOrWhiteSpace(hostname)) body["hostname"] = hostname;
        var resp = await _http.PostAsJsonAsync("vpn/configure", body, Json).ConfigureAwait(false);
        var cfg = await Unwrap<WireGuardConfig>(resp).ConfigureAwait(false);
        // A response whose config text is empty or whitespace counts as a failure.
        if (string.IsNullOrWhiteSpace(cfg.Config))
            throw new ApiException("No config in response");
        return cfg.Config;
    }
}

// Stand-in for the VPN service's JSON API, which cannot be had here: plain and in memory, for
// ApiClient's tests and the example. Sign-in checks one configured account (Account:Email,
// Account:Password) and issues random tokens; no VPN server is configured, the WireGuard text is
// made with fresh random keys.
using System.Security.Cryptography;

var app = WebApplication.CreateBuilder(args).Build();
var email = app.Configuration["Account:Email"];
var password = app.Configuration["Account:Password"];
const int DeviceLimit = 5;
var tokens = new HashSet<string>();
var devices = new List<Device>();
Server[] servers = [new("de1.vpn.test", "Germany", 1), new("nl1.vpn.test", "Netherlands", 0), new("us1.vpn.test", "United States", 2)];
var serverKeys = servers.ToDictionary(s => s.Hostname, _ => Key());

var api = app.MapGroup("/api/v1");
api.MapPost("auth/login", (Login login) =>
{
    if (string.IsNullOrEmpty(email) || login.Email != email || login.Password != password)
        return Error(401, "Invalid email or password");
    var token = Key();
    lock (tokens) tokens.Add(token);
    return Data(new { token });
});

var vpn = api.MapGroup("vpn").AddEndpointFilter(async (context, next) =>
{
    var header = context.HttpContext.Request.Headers.Authorization.ToString();
    bool known;
    lock (tokens) known = header.StartsWith("Bearer ") && tokens.Contains(header["Bearer ".Length..]);
    return known ? await next(context) : Error(401, "Unauthorized");
});
vpn.MapGet("account", () => Data(new { email }));
vpn.MapGet("usage", () => { lock (devices) return Data(new { devicesUsed = devices.Count, deviceLimit = DeviceLimit }); });
vpn.MapGet("devices", () => { lock (devices) return Data(devices.ToArray()); });
vpn.MapPost("devices", (NewDevice request) =>
{
    if (string.IsNullOrWhiteSpace(request.Name)) return Error(400, "Device name is required");
    lock (devices)
    {
        if (devices.Count >= DeviceLimit) return Error(403, "Device limit reached");
        var device = new Device(devices.Count + 1, request.Name);
        devices.Add(device);
        return Data(device);
    }
});
vpn.MapGet("servers", () => Data(servers));
vpn.MapPost("configure", (Configure request) =>
{
    Device? device;
    lock (devices) device = devices.Find(d => d.Id == request.DeviceId);
    if (device == null) return Error(404, $"Unknown device {request.DeviceId}");
    var server = string.IsNullOrWhiteSpace(request.Hostname)
        ? servers.MinBy(s => s.Load)
        : servers.FirstOrDefault(s => string.Equals(s.Hostname, request.Hostname, StringComparison.OrdinalIgnoreCase));
    if (server == null) return Error(404, $"Unknown server {request.Hostname}");
    var config = $"""
        [Interface]
        PrivateKey = {Key()}
        Address = 10.64.0.{device.Id + 1}/32

        [Peer]
        PublicKey = {serverKeys[server.Hostname]}
        Endpoint = {server.Hostname}:51820
        AllowedIPs = 0.0.0.0/0, ::/0
        """;
    return Data(new { config });
});
app.Run();

static string Key() => Convert.ToBase64String(RandomNumberGenerator.GetBytes(32));
static IResult Data(object data) => Results.Json(new { data });
static IResult Error(int status, string error) => Results.Json(new { error }, statusCode: status);

sealed record Login(string? Email, string? Password);
sealed record NewDevice(string? Name);
sealed record Configure(int DeviceId, string? Hostname);
sealed record Device(int Id, string Name);
sealed record Server(string Hostname, string Country, int Load);

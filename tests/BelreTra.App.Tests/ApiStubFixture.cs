/*
 * Starts the ApiStub build output as a child process on a free loopback port, waits until it
 * answers, hands out signed-in ApiClients and kills the process when the class is done. BaseUrl
 * stays empty until InitializeAsync has finished.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using BelreTra.App.Services;

namespace BelreTra.App.Tests;

/// <summary>Runs stubs/ApiStub as a process of its own on a free loopback port.</summary>
public sealed class ApiStubFixture : IAsyncLifetime
{
    public const string Email = "user@vpn.test", Password = "secret";
    private Process? _stub;
    public string BaseUrl { get; private set; } = "";

    public async Task InitializeAsync()
    {
        // Port 0 lets the OS pick a free port, and the listener is stopped at once so that the
        // stub can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var origin = $"http://127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}";
        listener.Stop();
        BaseUrl = origin + "/api/v1";
        _stub = Process.Start(new ProcessStartInfo("dotnet", ["ApiStub.dll", "--urls", origin, "--Account:Email", Email,
            "--Account:Password", Password, "--Logging:LogLevel:Default", "Warning"]) { WorkingDirectory = AppContext.BaseDirectory });
        using var http = new HttpClient();
        for (var attempt = 0; ; attempt++)
        {
            // Connection failures are retried every 100 ms for about 15 seconds, and any HTTP
            // answer ends the wait, even a 401 for the missing token.
            try { await http.GetAsync(BaseUrl + "/vpn/servers"); return; }
            catch (HttpRequestException) when (attempt < 150) { await Task.Delay(100); }
        }
    }

    public async Task<ApiClient> SignedInAsync()
    {
        var api = new ApiClient(BaseUrl);
        api.UseToken((await api.LoginAsync(Email, Password)).Token);
        return api;
    }

    public Task DisposeAsync()
    {
        _stub?.Kill();
        _stub?.Dispose();
        return Task.CompletedTask;
    }
}

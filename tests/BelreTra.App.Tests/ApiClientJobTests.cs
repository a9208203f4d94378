/*
 * Exercises ApiClient's calls end to end against the ApiStub process started by ApiStubFixture,
 * and each test signs in afresh through SignedInAsync. The fixture is shared by the whole class,
 * so the stub's devices and tokens carry over between tests. The assertions therefore check
 * membership or counts read beforehand, never exact lists. The error tests check that ApiException
 * carries the stub's error text unchanged.
 */
using BelreTra.App.Models;
using BelreTra.App.Services;

namespace BelreTra.App.Tests;

public sealed class ApiClientJobTests(ApiStubFixture stub) : IClassFixture<ApiStubFixture>
{
    [Fact]
    public async Task SignIn_ThenAccount()
    {
        var api = await stub.SignedInAsync();
        Assert.True(api.HasToken);
        Assert.Equal(ApiStubFixture.Email, (await api.GetAccountAsync()).Email);
    }

    [Fact]
    public async Task Usage_CountsRegisteredDevices()
    {
        var api = await stub.SignedInAsync();
        var before = await api.GetUsageAsync();
        await api.CreateDeviceAsync("Usage PC");
        // Usage is read before registering because other tests in this class add devices to the
        // same stub, whose device limit is 5.
        Assert.Equal(new Usage(before.DevicesUsed + 1, 5), await api.GetUsageAsync());
    }

    [Fact]
    public async Task RegisterDevice_ThenListed()
    {
        var api = await stub.SignedInAsync();
        var device = await api.CreateDeviceAsync("Laptop");
        Assert.Equal("Laptop", device.Name);
        Assert.Contains(device, await api.GetDevicesAsync());
    }

    [Fact]
    public async Task Servers_WithTheirLoads()
    {
        var servers = await (await stub.SignedInAsync()).GetServersAsync();
        // The stub reports nl1 with load 0 and us1 with load 2, which ApiClient is expected to
        // turn into ServerLoad.Low and ServerLoad.High.
        Assert.Contains(new ServerLocation("nl1.vpn.test", "Netherlands", ServerLoad.Low), servers);
        Assert.Contains(new ServerLocation("us1.vpn.test", "United States", ServerLoad.High), servers);
    }

    [Fact]
    public async Task WireGuardConfig_ForAChosenServerAndForNone()
    {
        var api = await stub.SignedInAsync();
        var device = await api.CreateDeviceAsync("Desktop");
        var chosen = await api.GetWireGuardConfigAsync(device.Id, "us1.vpn.test");
        Assert.Contains("[Interface]", chosen);
        Assert.Contains("Endpoint = us1.vpn.test:51820", chosen);
        // A whitespace hostname makes the stub pick the server with the lowest load, nl1 with load
        // 0, so that server's endpoint appears.
        Assert.Contains("Endpoint = nl1.vpn.test:51820", await api.GetWireGuardConfigAsync(device.Id, " "));
    }

    [Fact]
    public async Task SignInErrors_RaiseTheServersMessage()
    {
        var api = new ApiClient(stub.BaseUrl);
        var wrong = await Assert.ThrowsAsync<ApiException>(() => api.LoginAsync(ApiStubFixture.Email, "wrong"));
        Assert.Equal("Invalid email or password", wrong.Message);

        api = await stub.SignedInAsync();
        api.ClearToken();
        // After ClearToken the stub's vpn filter should find no known Bearer token and answer 401
        // with "Unauthorized".
        var cleared = await Assert.ThrowsAsync<ApiException>(api.GetAccountAsync);
        Assert.Equal("Unauthorized", cleared.Message);
    }

    [Fact]
    public async Task DeviceErrors_RaiseTheServersMessage()
    {
        var api = await stub.SignedInAsync();
        var blank = await Assert.ThrowsAsync<ApiException>(() => api.CreateDeviceAsync(" "));
        Assert.Equal("Device name is required", blank.Message);
        // Id 999 is never registered because the stub numbers devices from 1 and allows at most
        // five.
        var unknown = await Assert.ThrowsAsync<ApiException>(() => api.GetWireGuardConfigAsync(999));
        Assert.Equal("Unknown device 999", unknown.Message);
    }
}

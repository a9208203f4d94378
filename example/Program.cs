// Runs ApiClient's jobs against the service that BELRETRA_API_URL names:
// dotnet run --project example -- EMAIL PASSWORD [HOSTNAME]
using BelreTra.App.Services;

// Exits with code 2 when the email or password is missing, and a third argument, if given, names a
// server.
if (args.Length < 2) { Console.Error.WriteLine("usage: EMAIL PASSWORD [HOSTNAME]"); return 2; }
var api = new ApiClient();
try
{
    // The token from LoginAsync goes to UseToken before the account, device and server calls that
    // follow.
    api.UseToken((await api.LoginAsync(args[0], args[1])).Token);
    Console.WriteLine($"Account: {(await api.GetAccountAsync()).Email}");
    var device = await api.CreateDeviceAsync(Environment.MachineName);
    var usage = await api.GetUsageAsync();
    Console.WriteLine($"Devices: {usage.DevicesUsed} of {usage.DeviceLimit}");
    foreach (var d in await api.GetDevicesAsync()) Console.WriteLine($"Device {d.Id}: {d.Name}");
    foreach (var s in await api.GetServersAsync()) Console.WriteLine($"Server {s.Hostname}, {s.Country}, load {s.Load}");
    // ElementAtOrDefault yields null when only two arguments are given, where args[2] would throw.
    Console.WriteLine(await api.GetWireGuardConfigAsync(device.Id, args.ElementAtOrDefault(2)));
    Console.WriteLine(api.ResolveSiteUrl("account"));
    return 0;
}
catch (ApiException e)
{
    // Any ApiException, including a failed sign-in, is printed and ends the run with code 1.
    Console.Error.WriteLine(e.Message);
    return 1;
}

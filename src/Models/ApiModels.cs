namespace BelreTra.App.Models;

/// <summary>The JSON envelope of every API answer: data on success, error otherwise.</summary>
public sealed record ApiEnvelope<T>(T? Data, string? Error);
public sealed record TokenResponse(string Token);
public sealed record Account(string Email);
public sealed record Usage(int DevicesUsed, int DeviceLimit);
public sealed record Device(int Id, string Name);
public sealed record WireGuardConfig(string Config);

namespace BelreTra.App.Services;

/// <summary>An API call that failed, with the server's message where it sent one.</summary>
public sealed class ApiException(string message) : Exception(message);

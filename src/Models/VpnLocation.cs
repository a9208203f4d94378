namespace BelreTra.App.Models;

public enum AppSection { Connect, Locations, Settings }
/// <summary>
/// Values rise from 0 to 2 in declared order, so Low compares below High.
/// </summary>
public enum ServerLoad { Low, Medium, High }
public enum LocationCategory { Recommended, All, Recent }

/// <summary>A server location from vpn/servers; Load is read from its number 0-2.</summary>
public sealed record ServerLocation(string Hostname, string Country, ServerLoad Load);

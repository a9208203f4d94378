namespace BelreTra.App.Models;

public enum AppSection { Connect, Locations, Settings }
/// <summary>
/// Values rise from 0 to 2 in declared order, so Low compares below High.
/// </summary>
public enum ServerLoad { Low, Medium, High }
public enum LocationCategory { Recommended, All, Recent }

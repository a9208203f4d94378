/*
 * Declares the tunnel's four possible states, from Disconnected through Error.
 */
namespace BelreTra.App.Services;

public enum TunnelState { Disconnected, Connecting, Connected, Error }

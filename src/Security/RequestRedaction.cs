namespace BelreTra.App.Security;

public static class RequestRedaction
{
    /// <summary>The product/version token sent as the User-Agent of every API request.</summary>
    public const string AppUserAgent = "BelreTra/1.0";
}

using BelreTra.App.Services;

namespace BelreTra.App.Tests;

public sealed class SiteUrlTests
{
    [Fact]
    public void ResolveSiteUrl_JoinsRelativePathsToTheOriginWithoutTheApiPath()
    {
        var api = new ApiClient("https://vpn.test/api/v1/");
        Assert.Equal("https://vpn.test", api.SiteOrigin);
        // Paths have no leading '/': on Linux .NET reads "/x" as an absolute file URI.
        Assert.Equal("https://vpn.test/account", api.ResolveSiteUrl("account"));
        Assert.Equal("https://other.test/pricing", api.ResolveSiteUrl("https://other.test/pricing"));
        Assert.Equal("https://vpn.test", api.ResolveSiteUrl(" "));
    }
}

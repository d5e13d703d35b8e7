/*
 * Calls ImageAPI.GetImageUrlUsingDalleAPI directly. A subscriber gets a URL from the AI server for
 * free, while a user without a subscription pays Globals.IMAGE_COST, so 25 credits become 25 minus
 * that cost.
 */
using DradeBex.Classes;
using Xunit;

namespace DradeBex.Tests;

public class ImageAPITests
{
    [Fact]
    public async Task APictureTakesCreditsOnlyFromUsersWhoAreNotSubscribed()
    {
        TestRun.NewInstall();
        Globals.Credits = 25;

        Globals.IsSubscribed = true;
        Assert.StartsWith(TestRun.AiServerUrl, await new ImageAPI().GetImageUrlUsingDalleAPI("A subscriber's picture"));
        Assert.Equal(25, Globals.Credits);

        Globals.IsSubscribed = false;
        await new ImageAPI().GetImageUrlUsingDalleAPI("A paid picture");
        Assert.Equal(25 - Globals.IMAGE_COST, Globals.Credits);
    }
}

/*
 * Checks Ads' interstitial rules against the stub ad service, whose loads finish after a short
 * delay. A first call only starts a load. A call after the load shows the ad and stamps
 * DateInterstitialShown. No new load starts within twenty seconds of a show, at chance 0, or for a
 * subscriber.
 */
using DradeBex.Classes;
using Xunit;

namespace DradeBex.Tests;

public class AdsTests
{
    /// <summary>
    /// SpinUntil polls for up to five seconds because the stub raises its loaded event on another
    /// thread after the load call returns. A timeout fails the assertion.
    /// </summary>
    private static void WaitForLoad(Ads ads) => Assert.True(SpinWait.SpinUntil(() => ads.InterstitialLoaded, TimeSpan.FromSeconds(5)));

    [Fact]
    public void AnInterstitialLoadsFirstShowsLaterAndNeverTwiceWithinTwentySeconds()
    {
        TestRun.NewInstall();
        var ads = new Ads("interstitial", 100);

        ads.ShowInterstitialAd();
        Assert.True(ads.LoadingInterstitial);
        Assert.Equal(DateTime.MinValue, ads.DateInterstitialShown);
        WaitForLoad(ads);

        ads.ShowInterstitialAd();
        Assert.False(ads.InterstitialLoaded);
        var shown = ads.DateInterstitialShown;
        Assert.True(DateTime.Now - shown < TimeSpan.FromSeconds(5));

        ads.ShowInterstitialAd();
        Assert.False(ads.LoadingInterstitial);
        Assert.Equal(shown, ads.DateInterstitialShown);

        // Moving the stamp 21 seconds back puts it just past the twenty-second window, so the next
        // call starts a fresh load.
        ads.DateInterstitialShown = DateTime.Now.AddSeconds(-21);
        ads.ShowInterstitialAd();
        WaitForLoad(ads);
        ads.ShowInterstitialAd();
        Assert.True(ads.DateInterstitialShown > shown);
    }

    [Fact]
    public void NoInterstitialForASubscriberOrAtNoChance()
    {
        TestRun.NewInstall();
        var never = new Ads("interstitial", 0);
        never.ShowInterstitialAd();
        Assert.False(never.LoadingInterstitial);

        Globals.IsSubscribed = true;
        var subscribed = new Ads("interstitial", 100);
        subscribed.ShowInterstitialAd();
        Assert.False(subscribed.LoadingInterstitial);
        // IsSubscribed is reset because it lives on the static Globals, so it would carry into
        // later tests.
        Globals.IsSubscribed = false;
    }
}

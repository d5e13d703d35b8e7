// Stand-in for Plugin.MauiMTAdmob and the ads SDK's NativeAd type (an ad service, not served here). An ad "loads" in
// a fixed short time (LoadTime), its loaded event raised after the load call has returned, as with a real load; showing
// an ad writes to the console, and a shown rewarded ad raises the earned-reward event.
namespace Plugin.MauiMTAdmob.Extra
{
    public class MTEventArgs : EventArgs
    {
    }
}

namespace Plugin.MauiMTAdmob
{
    using Plugin.MauiMTAdmob.Extra;

    public class MauiMTAdmobImplementation
    {
        private volatile bool interstitialLoaded, rewardedLoaded, rewardInterstitialLoaded;

        public event EventHandler OnInterstitialLoaded;
#pragma warning disable CS0067 // a stand-in load never fails
        public event EventHandler<MTEventArgs> OnInterstitialFailedToLoad;
#pragma warning restore CS0067
        public event EventHandler OnRewardedLoaded;
        public event EventHandler<MTEventArgs> OnUserEarnedReward;

        private static readonly TimeSpan LoadTime = TimeSpan.FromMilliseconds(300);

        public void LoadInterstitial(string adUnitId) => Task.Delay(LoadTime).ContinueWith(_ =>
        {
            interstitialLoaded = true;
            OnInterstitialLoaded?.Invoke(this, EventArgs.Empty);
        });

        public void ShowInterstitial()
        {
            if (interstitialLoaded)
            {
                interstitialLoaded = false;
                Console.WriteLine("[ad] interstitial shown");
            }
        }

        public void LoadRewarded(string adUnitId) => Task.Delay(LoadTime).ContinueWith(_ =>
        {
            rewardedLoaded = true;
            OnRewardedLoaded?.Invoke(this, EventArgs.Empty);
        });

        public bool IsRewardedLoaded() => rewardedLoaded;

        public void ShowRewarded()
        {
            if (rewardedLoaded)
            {
                rewardedLoaded = false;
                Console.WriteLine("[ad] rewarded ad shown");
                OnUserEarnedReward?.Invoke(this, new MTEventArgs());
            }
        }

        public void LoadRewardInterstitial(string adUnitId) => Task.Delay(LoadTime).ContinueWith(_ => rewardInterstitialLoaded = true);

        public bool IsRewardInterstitialLoaded() => rewardInterstitialLoaded;

        public void ShowRewardInterstitial()
        {
            if (rewardInterstitialLoaded)
            {
                rewardInterstitialLoaded = false;
                Console.WriteLine("[ad] rewarded interstitial shown");
            }
        }
    }

    public static class CrossMauiMTAdmob
    {
        public static MauiMTAdmobImplementation Current { get; } = new();
    }
}

namespace Android.Gms.Ads.Nativead
{
    public abstract class NativeAd
    {
    }
}

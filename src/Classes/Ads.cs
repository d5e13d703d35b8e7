/*
 * Wraps the interstitial ads of the MauiMTAdmob plugin. The constructor subscribes to the plugin's
 * load events, and their handlers keep InterstitialLoaded and LoadingInterstitial in step.
 * ShowInterstitialAd either shows a loaded ad or, by chance, starts a load whose ad a later call
 * can show. Nothing happens while Globals.IsSubscribed is set, and within 20 seconds of the last
 * shown ad neither a show nor a load starts.
 */
#nullable disable
using Plugin.MauiMTAdmob;
using Plugin.MauiMTAdmob.Extra;

namespace DradeBex.Classes
{
    class Ads
    {
        public Ads(string interStitialCode, int adPercentage)
        {
            CrossMauiMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
            CrossMauiMTAdmob.Current.OnInterstitialFailedToLoad += Current_OnInterstitialFailedToLoad;
            InterstitialCode = interStitialCode;
            AdPercentage = adPercentage;
        }
        public bool InterstitialLoaded { get; set; }
        public bool LoadingInterstitial { get; set; }
        public string InterstitialCode { get; set; } = null!;
        public int AdPercentage { get; set; } = 0;

        /// <summary>
        /// MinValue lets the very first call pass the 20-second check.
        /// </summary>
        public DateTime DateInterstitialShown { get; set; } = DateTime.MinValue;

        private void Current_OnInterstitialFailedToLoad(object sender, MTEventArgs e)
        {
            InterstitialLoaded = false;
            LoadingInterstitial = false;
        }

        private void Current_OnInterstitialLoaded(object sender, EventArgs e)
        {
            InterstitialLoaded = true;
            LoadingInterstitial = false;
        }
        public void LoadInterstitialAd()
        {
            // The flag blocks a second request until one of the two event handlers clears it.
            if (!LoadingInterstitial)
            {
                CrossMauiMTAdmob.Current.LoadInterstitial(InterstitialCode);
                LoadingInterstitial = true;
            }
        }
        public void ShowInterstitialAd()
        {
            if (Globals.IsSubscribed)
            { return; }
            DateTime Now = DateTime.Now;
            TimeSpan timeSpan = new TimeSpan(0, 0, 20);

            // Check if it's been 20 seconds since we last showed an ad.
            if (Now.Subtract(DateInterstitialShown) > timeSpan)
            {
                if (InterstitialLoaded)
                {
                    CrossMauiMTAdmob.Current.ShowInterstitial();
                    InterstitialLoaded = false;
                    DateInterstitialShown = DateTime.Now;
                }
                else
                {
                    // RandomNum(1, 100) yields 1 to 99, since Random.Next excludes its upper
                    // bound; with AdPercentage 30 a load starts for 30 of those 99 values, and its
                    // ad can only be shown by a later call.
                    if (RandomNum(1, 100) <= AdPercentage)
                    {
                        LoadInterstitialAd();
                    }
                }
            }
        }

        public static int RandomNum(int min, int max)
        {
            var r = new Random();
            return r.Next(min, max);
        }
    }
}

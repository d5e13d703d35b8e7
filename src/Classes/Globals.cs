using CommunityToolkit.Maui.Alerts;
using Microsoft.AppCenter.Crashes;
using Microsoft.Maui.Storage;
using Newtonsoft.Json.Linq;
using Plugin.InAppBilling;
using Plugin.MauiMTAdmob;
using Plugin.MauiMTAdmob.Extra;
using System;
using System.Linq;

namespace DradeBex.Classes
{
    /// <summary>
    /// App-wide state. Preference-backed properties persist across launches and read storage on
    /// every access.
    /// </summary>
    internal static class Globals
    {
        // Number of credits that should be given the users for Login Today.  
        public const int DAILY_FREE_CREDITS = 5;

        // The current total value of credits.  Change this to change the amount of credits a diamond credit is worth.
        public const int CREDITS_VALUE = 0;

        // This is the number of tokens needed to regular Chat.
        public const int CHAT_COST = 1;

        // The current number of tokens needed to create an Image.
        public const int IMAGE_COST = 10;

        // The number of credits given to the user for signing up
        public const int INIT_CREDIT = 15;

        // This is the number of credits advertised to list for first time Free Users.
        public const int INIT_TOKENS = 50;

        // This is the number of tokens advertised to list for Regular Free Users.
        public const int REGULAR_TOKENS = 250;

        public static int ChatId
        {
            get { return Preferences.Get("chatId", 0); }
            set { Preferences.Set("chatId", value); }
        }

        public static bool IsSubscribed
        {
            get { return Preferences.Get("isSubscribed", false); }
            set { Preferences.Set("isSubscribed", value); }
        }

        public static bool NeverShowAgain
        {
            get { return Preferences.Get("IsNeverShow", false); }
            set { Preferences.Set("IsNeverShow", value); }
        }

        public static event Action CreditsChanged;

        /// <summary>
        /// The setter compares against the stored value and only writes and raises CreditsChanged
        /// when the value differs.
        /// </summary>
        public static int Credits 
        { 
            get { return Preferences.Get("credits", 0); } 
            set
            {
                int oldValue = Preferences.Get("credits", 0);
                if (oldValue != value)
                {
                    Preferences.Set("credits", value);
                    CreditsChanged?.Invoke();
                }
            }
        }
        public static DateTime Today
        {
            // With no stored date this returns today's date, so it cannot distinguish a first
            // launch on its own.
            get { return Preferences.Get("todayDate", DateTime.Now.Date); }
            // Only the date part is stored, so comparisons ignore time of day.
            set { Preferences.Set("todayDate", value.Date); }
        }
        public static string Name
        {
            get { return Preferences.Get("name", "User"); }
            set { Preferences.Set("name", value); }
        }

        // The OpenAI web API's address; the setting OPENAI_BASE_URL points it elsewhere, such as a local stand-in.
        public static string OpenAIBaseUrl => Environment.GetEnvironmentVariable("OPENAI_BASE_URL") ?? "https://api.openai.com";

        // The services' keys come from the settings OPENAI_API_KEY and STABILITY_API_KEY, so no build holds them in its code.
        public static string OpenAIApiKey => Environment.GetEnvironmentVariable("OPENAI_API_KEY") ?? "YOUR_OPENAI_API_KEY";
        public static string StabilityApiKey => Environment.GetEnvironmentVariable("STABILITY_API_KEY") ?? "YOUR_STABILITY_API_KEY";

        public static Ads AdsInterstitials = new Ads("YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID", 50);

        public static bool IsButtonDisabled = false;

        public static bool AllowImage { get; set; } = false;

        // Checks to see if user still has a subscription for In App Billing
        public static async void CheckSubscription()
        {
            try
            {
                // If the store connection fails, IsSubscribed keeps its stored value. Any returned
                // subscription purchase counts as subscribed.
                if(await CrossInAppBilling.Current.ConnectAsync())
                {
                    var purchases = await CrossInAppBilling.Current.GetPurchasesAsync(ItemType.Subscription);
                    if(purchases.Count() == 0)
                    {
                        IsSubscribed = false;
                        return;
                    }
                    else
                    {
                        IsSubscribed = true;
                        return;
                    }
                }
                    
            }
            catch(Exception e)
            {
                Console.WriteLine(e);
            }
            finally
            {
                // Runs on every path, including the early returns and a failed connection.
                await CrossInAppBilling.Current.DisconnectAsync();
            }
            

            
        }

        /// <summary>
        /// Grants INIT_CREDIT on the very first call, then DAILY_FREE_CREDITS at most once per
        /// calendar day. Missed days are not made up: returning after three days adds 5, not 15.
        /// </summary>
        public static async void GiveDailyFreeCredits()
        {
            var today = Today;
            // The key's absence marks the first run. Without this check, the Today getter would
            // report the current date and nothing would be granted.
            if (Preferences.ContainsKey("todayDate"))
            {
                if (DateTime.Now.Date > today)
                {
                    Credits += DAILY_FREE_CREDITS;
                    Today = DateTime.Now.Date;
                    var toast = Toast.Make($"{DAILY_FREE_CREDITS} Free Credits Added For Login Today", duration: CommunityToolkit.Maui.Core.ToastDuration.Short, textSize: 14);
                    await toast.Show();
                }

            }
            else
            {
                Credits += INIT_CREDIT;
                Today = DateTime.Now.Date;
                var toast = Toast.Make($"{INIT_CREDIT} Free Credits Added For Login Today", duration: CommunityToolkit.Maui.Core.ToastDuration.Short, textSize: 14);
                await toast.Show();

            }
        }

        // Rewarded Videos
        public static void LoadRewardedVideo()
        {

            CrossMauiMTAdmob.Current.LoadRewarded("YOUR_ADMOB_REWARDED_AD_UNIT_ID");
        }

        public static void ShowRewardedVideo()
        {
            if (CrossMauiMTAdmob.Current.IsRewardedLoaded())
            {
                CrossMauiMTAdmob.Current.ShowRewarded();
            }
        }

        public static void LoadRewardedInterstitial()
        {
            if (!IsSubscribed)
            {
                CrossMauiMTAdmob.Current.LoadRewardInterstitial("YOUR_ADMOB_REWARDED_INTERSTITIAL_AD_UNIT_ID");
            }
            
        }

        public static void ShowRewardedInterstitial()
        {
            // Subscribers never get rewarded interstitials.
            if (IsSubscribed) return;

            if(!CrossMauiMTAdmob.Current.IsRewardInterstitialLoaded())
            {
                LoadRewardedInterstitial();
            }

            CrossMauiMTAdmob.Current.ShowRewardInterstitial();
            
        }

        /// <summary>
        /// Attach once: each call adds the handlers again, and a second OnUserEarnedReward handler
        /// would grant every reward twice.
        /// </summary>
        public static void SetupAds()
        {
            CrossMauiMTAdmob.Current.OnInterstitialLoaded += Current_OnInterstitialLoaded;
            CrossMauiMTAdmob.Current.OnRewardedLoaded += Current_OnRewardedLoaded;
            CrossMauiMTAdmob.Current.OnUserEarnedReward += Current_OnUserEarnedReward;
        }

        private static void Current_OnUserEarnedReward(object sender, MTEventArgs e)
        {
            
            // Each earned reward adds exactly one credit, whatever amount e carries.
            Globals.Credits += 1;
        }

        static void Current_OnRewardedLoaded(object? sender, EventArgs e)
        {
        }

        

        private static void Current_OnInterstitialLoaded(object? sender, EventArgs e)
        {
        }
    }
}

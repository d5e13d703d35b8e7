/*
 * Covers credits and the popups around them: daily free credits at startup, the reward popup with
 * its rewarded ad and store buttons, and subscription checks. It also covers the interstitial ad
 * on questions, the rating popup, and the side menu's store and share items. Several tests start
 * AppHosts one after another with newInstall false, so Globals state such as Today and Credits
 * carries from one start to the next. Tests that change billing or interstitial settings restore
 * them in a finally block.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Bunit;
using DradeBex.Classes;
using DradeBex.Views.Modals;
using Microsoft.Extensions.DependencyInjection;
using Plugin.InAppBilling;
using Plugin.MauiMTAdmob;
using Xunit;

namespace DradeBex.Tests;

public class CreditsTests
{
    /// <summary>
    /// The store link expected in the launch and share output lines.
    /// </summary>
    private const string StoreLink = "https://play.google.com/store/apps/details?id=com.valtevia.aitalk";

    [Fact]
    public void DailyCreditsComeOnTheFirstStartAndOnceOnEachLaterDay()
    {
        using (var first = new AppHost("/home/chat"))
        {
            // A first start grants the initial 15 credits and stamps today's date.
            Assert.Equal(Globals.INIT_CREDIT, Globals.Credits);
            Assert.Contains("[toast] 15 Free Credits Added For Login Today", first.Output);
            Assert.Equal(DateTime.Now.Date, Globals.Today);
        }

        // Moving Today back three days makes the next start a later day. The grant is 5 once, not
        // once per missed day, giving 15 + 5 = 20.
        Globals.Today = DateTime.Now.Date.AddDays(-3);
        using (var nextDay = new AppHost("/home/chat", newInstall: false))
        {
            Assert.Equal(Globals.INIT_CREDIT + Globals.DAILY_FREE_CREDITS, Globals.Credits);
            Assert.Contains("[toast] 5 Free Credits Added For Login Today", nextDay.Output);
            Assert.Equal("20", nextDay.Main.Find(".credit-btn").TextContent);
        }

        // A third start on the same day adds nothing, because Today was just updated.
        using (var sameDay = new AppHost("/home/chat", newInstall: false))
        {
            Assert.Equal(Globals.INIT_CREDIT + Globals.DAILY_FREE_CREDITS, Globals.Credits);
            Assert.DoesNotContain("Free Credits", sameDay.Output);
        }
    }

    [Fact]
    public void TheRewardPopupPlaysAnAdForACreditAndWaitsForItsLoad()
    {
        using var app = new AppHost("/home/chat");
        // Any rewarded ad already loaded is used up first, so the popup has to wait for a new one
        // to load.
        if (CrossMauiMTAdmob.Current.IsRewardedLoaded())
        {
            CrossMauiMTAdmob.Current.ShowRewarded();
        }
        Globals.Credits = 3;

        app.Main.Find(".credit-area").Click();
        app.Main.Find(".btn-watch-add").Click();
        // The spinner shows the ad is still loading.
        Assert.NotNull(app.Main.Find(".loading-spinner"));
        // Closing while the ad loads only shows a toast and keeps the popup open.
        app.Main.Find(".close-btn-credit").Click();
        Assert.Contains("[toast] Please wait...", app.Output);
        Assert.NotNull(app.Main.Find(".modal-reward"));

        // Once the ad loads it is shown, the popup closes and one credit is added, taking 3 to 4.
        app.Main.WaitForAssertion(() => Assert.Empty(app.Main.FindAll(".modal-reward")), TimeSpan.FromSeconds(5));
        app.Main.WaitForAssertion(() => Assert.Equal("4", app.Main.Find(".credit-btn").TextContent));
        Assert.Contains("[ad] rewarded ad shown", app.Output);
    }

    [Fact]
    public void TheRewardPopupClosesOrGoesWhereItsButtonsSay()
    {
        // The credit area is reached from the task tab here.
        using var app = new AppHost("/home/task");
        app.Main.Find(".credit-area").Click();
        app.Main.Find(".close-btn-credit").Click();
        Assert.Empty(app.Main.FindAll(".modal-reward"));

        app.Main.Find(".credit-area").Click();
        // The subscribe and buy buttons both close the popup before navigating.
        app.Main.Find(".btn-sub-credit").Click();
        Assert.Empty(app.Main.FindAll(".modal-reward"));
        Assert.EndsWith("/home/buySubscriptions", app.Navigation.Uri);

        app.Main.Find(".credit-area").Click();
        app.Main.Find(".btn-buy-credit").Click();
        Assert.Empty(app.Main.FindAll(".modal-reward"));
        Assert.EndsWith("/home/buyCredits", app.Navigation.Uri);
    }

    [Fact]
    public void ASubscriptionIsCheckedAtStartAndMakesQuestionsFree()
    {
        using (new AppHost("/home/chat"))
        {
            // This flag is set inside the first host, and the next start must reset it, since the
            // billing plugin lists no subscriptions.
            Globals.IsSubscribed = true;
        }
        using (new AppHost("/home/chat", newInstall: false))
        {
            Assert.False(Globals.IsSubscribed);
        }

        // One purchase in the subscription list is enough for the next start to mark the user
        // subscribed.
        CrossInAppBilling.Current.Subscriptions.Add(new InAppBillingPurchase());
        try
        {
            using var app = new AppHost("/home/chat", newInstall: false);
            Assert.True(Globals.IsSubscribed);
            Globals.Credits = 0;

            app.Ask("#question", "Free for subscribers?", 1);
            // A subscriber with zero credits still gets a reply, with no charge and no reward
            // popup.
            Assert.Equal(0, Globals.Credits);
            Assert.Empty(app.Main.FindAll(".modal-reward"));
        }
        finally
        {
            CrossInAppBilling.Current.Subscriptions.Clear();
        }
    }

    [Fact]
    public void EachQuestionGoesThroughTheInterstitialAd()
    {
        var ads = Globals.AdsInterstitials;
        using var app = new AppHost("/home/chat");
        // The test expects that, with these settings and any load in progress finished,
        // InterstitialLoaded alone decides whether the ad shows in the steps below.
        ads.AdPercentage = 100;
        ads.DateInterstitialShown = DateTime.MinValue;
        SpinWait.SpinUntil(() => !ads.LoadingInterstitial, TimeSpan.FromSeconds(5));
        ads.InterstitialLoaded = false;
        try
        {
            app.Ask("#question", "One", 1);
            // No ad is loaded for the first question, so none shows, but a load must finish
            // afterwards.
            Assert.DoesNotContain("[ad] interstitial shown", app.Output);
            Assert.True(SpinWait.SpinUntil(() => ads.InterstitialLoaded, TimeSpan.FromSeconds(5)));

            app.Ask("#question", "Two", 2);
            // The second question finds the loaded ad and shows it.
            Assert.Contains("[ad] interstitial shown", app.Output);

            app.Ask("#question", "Three", 3);
            // The third question must not show a second interstitial.
            Assert.Single(app.Output.Split('\n'), line => line.Contains("[ad] interstitial shown"));
        }
        finally
        {
            // Puts AdPercentage back to 50 for later tests.
            ads.AdPercentage = 50;
        }
    }

    [Fact]
    public void TheRatingPopupComesAfterRepliesUnlessNeverShowAgain()
    {
        using var app = new AppHost("/home/chat", rateUsAllowed: true);
        // Asks up to 14 questions and stops as soon as the rating popup appears. The count passed
        // to Ask equals asked, because each question adds one reply.
        for (int asked = 1; asked <= 14 && app.Main.FindAll(".modal-review").Count == 0; asked++)
        {
            app.Ask("#question", "Question " + asked, asked);
        }
        Assert.NotNull(app.Main.Find(".modal-review"));
        app.Main.FindAll(".btn-review").Single(b => b.TextContent == "Never").Click();
        Assert.Empty(app.Main.FindAll(".modal-review"));
        Assert.True(Globals.NeverShowAgain);

        // The reply count is carried forward, so the Ask counts keep matching the page.
        var replies = app.Bubbles("ai-bubble").Length;
        for (int asked = 1; asked <= 5; asked++)
        {
            // After Never is chosen, five more replies bring no popup.
            app.Ask("#question", "Again " + asked, replies + asked);
            Assert.Empty(app.Main.FindAll(".modal-review"));
        }
    }

    [Fact]
    public void TheRatingPopupsYesOpensTheStoreAndNoOnlyCloses()
    {
        using var app = new AppHost("/home/chat", rateUsAllowed: true);
        var modal = app.Context.Services.GetRequiredService<IModalService>();
        // Opens RateUs directly through the modal service on the renderer's dispatcher, so each
        // button can be tried without first reaching the reply count that shows it.
        void ShowRateUs() => app.Main.InvokeAsync(() => modal.Show<RateUs>(string.Empty, new ModalOptions { Class = "modal-review" })).Wait();

        ShowRateUs();
        app.Main.FindAll(".btn-review").Single(b => b.TextContent == "No").Click();
        Assert.Empty(app.Main.FindAll(".modal-review"));
        // No closes the popup without setting NeverShowAgain or launching anything.
        Assert.False(Globals.NeverShowAgain);
        Assert.DoesNotContain("[launch]", app.Output);

        ShowRateUs();
        app.Main.FindAll(".btn-review").Single(b => b.TextContent == "Yes").Click();
        Assert.Empty(app.Main.FindAll(".modal-review"));
        // Yes opens the store and also stops later popups.
        Assert.True(Globals.NeverShowAgain);
        Assert.Contains("[launch] " + StoreLink, app.Output);
    }

    [Fact]
    public void TheSideMenuRatesSendsFeedbackAndSharesTheApp()
    {
        using var app = new AppHost("/home/chat");
        app.Menu("Rate Us");
        Assert.Empty(app.Main.FindAll(".sidenav"));
        app.Menu("Send Feedback");
        // Rate Us and Send Feedback each launch the store link, two lines in all; Rate Us also
        // closes the side menu.
        Assert.Equal(2, app.Output.Split('\n').Count(line => line == "[launch] " + StoreLink));

        app.Menu("Share Application");
        Assert.Empty(app.Main.FindAll(".sidenav"));
        Assert.Contains("[share] Share AI ChatBuddy: " + StoreLink, app.Output);
    }
}

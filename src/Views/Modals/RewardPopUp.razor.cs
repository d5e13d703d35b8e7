/*
 * Renders a modal offering a subscription, a credit purchase or a rewarded ad for a free credit.
 * Each way out closes the modal and clears Globals.IsButtonDisabled; the two purchase buttons then
 * navigate to their pages. Watch Ad first waits for a rewarded ad to be ready, if need be, before
 * closing and calling Globals.ShowRewardedVideo. The private isLoading flag ties WatchAd, Close
 * and the render together: while it is set, the Watch Ad area shows a spinner and Close only shows
 * a toast.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Modal;
using Blazored.Modal.Services;
using DradeBex.Models;
using Microsoft.JSInterop;
using DradeBex.Classes;
using Plugin.MauiMTAdmob;

namespace DradeBex.Views.Modals
{
    public class RewardPopUp : ComponentBase
    {
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }
        /// <summary>
        /// Set for as long as WatchAd is waiting for an ad; it selects the spinner branch in
        /// BuildRenderTree.
        /// </summary>
        private bool isLoading = false;
        /// <summary>
        /// Being async void, the handler is run by Blazor as a plain action: the component
        /// re-renders once the method reaches its first await, which is when the spinner appears.
        /// </summary>
        private async void WatchAd()
        {
            isLoading = true;

            // If no rewarded ad is ready, a load is started and the loop checks IsRewardedLoaded
            // once a second until it reports true, six seconds at most: an ad that doesn't load
            // is not shown, and the modal closes.
            if (!CrossMauiMTAdmob.Current.IsRewardedLoaded())
            {
                Globals.LoadRewardedVideo();
                // Example: if the ad reports loaded 2.5 seconds in, the check after the third
                // delay sees it and the loop ends at about 3 seconds; if it never loads, six
                // delays run and the loop ends at about 6 seconds.
                for (int tries = 0; tries < 6 && !CrossMauiMTAdmob.Current.IsRewardedLoaded(); tries++)
                {
                    await Task.Delay(1000);
                }

            }
            isLoading = false;
            // The modal is closed before the ad is asked to show, and ShowRewardedVideo is called
            // whether or not the loop saw a loaded ad.
            await BlazoredModal.CloseAsync();
            Globals.ShowRewardedVideo();
            Globals.IsButtonDisabled = false;

        }
        private async void Close()
        {
            // Closing is refused while WatchAd is waiting, so that path alone closes the modal
            // once the ad is ready or the wait is over.
            if (isLoading)
            {
                // Toast.Make takes the text, a short duration and a text size of 14.
                var toast = CommunityToolkit.Maui.Alerts.Toast.Make("Please wait...", CommunityToolkit.Maui.Core.ToastDuration.Short, 14);
                await toast.Show();
            }
            else
            {
                await BlazoredModal.CloseAsync();
                Globals.IsButtonDisabled = false;
            }
        }
        private async void BuyCredits()
        {
            await BlazoredModal.CloseAsync();
            Globals.IsButtonDisabled = false;
            // NavigateTo with forceLoad false and replace false stays in the running app and adds
            // a history entry.
            Navigation.NavigateTo("/home/buyCredits", false, false);
        }
        /// <summary>
        /// Same path as BuyCredits, differing only in the target page.
        /// </summary>
        private async void BuySubscription()
        {
            await BlazoredModal.CloseAsync();
            Globals.IsButtonDisabled = false;
            Navigation.NavigateTo("/home/buySubscriptions", false, false);
        }

        /// <summary>
        /// Blazor diffs render frames by their sequence numbers, so each call keeps a constant
        /// literal unique within this method.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");

            // Header with close button and icon
            builder.OpenElement(1, "div");
            builder.AddAttribute(2, "class", "row mb-4");
            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "col-12 text-center");
            builder.OpenElement(5, "button");
            builder.AddAttribute(6, "class", "float-end close-btn-credit");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(8, "<img src=\"/images/close.png\" width=\"25\">");
            builder.CloseElement();
            builder.AddMarkupContent(9, "<br><br>\r\n\r\n            <img src=\"/images/icon.png\" alt=\"icon\" class=\"mb-3\" width=\"110\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(10, "\r\n\r\n    ");

            // Options
            builder.OpenElement(11, "div");
            builder.AddAttribute(12, "class", "btn-sec");

            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "class", "btn btn-lg btn-sub-credit w-100");
            builder.AddAttribute(15, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BuySubscription));
            builder.AddMarkupContent(16, "<span class=\"btn-main-h\"><img src=\"/images/buy-subscription.png\" alt=\"add\" width=\"18\">\r\n                Subscribe\r\n            </span>\r\n            ");
            builder.AddMarkupContent(17, "<span class=\"btn-sub-h\"> Get unlimited usage</span>");
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n\r\n        ");

            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "class", "btn btn-lg btn-buy-credit w-100 mt-3");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, BuyCredits));
            builder.AddMarkupContent(22, "<span class=\"btn-main-h\"><img src=\"/images/coin-stack.png\" alt=\"add\" width=\"18\"> Buy Credits\r\n            </span>\r\n            ");
            builder.AddMarkupContent(23, "<span class=\"btn-sub-h\"> Get More Credits</span>");
            builder.CloseElement();
            builder.AddMarkupContent(24, "\r\n\r\n        ");

            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "btn btn-lg btn-watch-add w-100 mt-3");
            builder.AddAttribute(27, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, WatchAd));
            // While isLoading is set the label is replaced by the spinner; the two branches use
            // distinct sequence numbers, so a switch swaps the frames rather than patching one
            // into the other.
            if (isLoading)
            {
                builder.AddMarkupContent(28, "<div class=\"loading-spinner\"></div>");
            }
            else
            {
                builder.AddMarkupContent(29, "<span class=\"btn-main-h\"><img src=\"/images/ad.png\" alt=\"add\" width=\"18\">\r\n\r\n                    Watch Ad\r\n                </span>\r\n                ");
                builder.AddMarkupContent(30, "<span class=\"btn-sub-h\"> Get 1 free credit</span>");
            }
            builder.CloseElement();
            builder.AddMarkupContent(31, "\r\n        ");

            // Daily free credits note
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "col-12");
            builder.AddAttribute(34, "style", "display: flex;align-items: start;gap:5px;margin-top: 11px;");
            builder.AddMarkupContent(35, "<div class=\"dancing-img\">💃</div> ");
            builder.OpenElement(36, "p");
            builder.AddAttribute(37, "class", "free-credits-text");
            builder.OpenElement(38, "b");
            builder.AddMarkupContent(39, "\r\n                    Get ");
            // The daily credit count is rendered as text.
            builder.AddContent(40, Globals.DAILY_FREE_CREDITS);
            builder.AddMarkupContent(41, " free credits every day when you run ChatBuddy\r\n                ");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// Injected by the framework before the first render.
        /// </summary>
        [Inject]
        Database Db { get; set; }
        [Inject]
        NavigationManager Navigation { get; set; }
        [Inject]
        IModalService Modal { get; set; }
        [Inject]
        IJSRuntime JSRuntime { get; set; }
    }
}

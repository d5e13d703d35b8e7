/*
 * Shows an out-of-credits notice in a modal and offers a rewarded ad in exchange for one credit.
 * Yes closes the modal, waits for a rewarded video to load, shows it and then invokes the Callback
 * parameter. No clears the shared Globals.IsButtonDisabled flag and closes the modal. The markup
 * is built by hand in BuildRenderTree, and the two buttons are wired to the two handlers.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using CommunityToolkit.Maui.Alerts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Plugin.MauiMTAdmob;
using DradeBex.Classes;
using DradeBex.Models;

namespace DradeBex.Views.Modals
{
    public class AlertPopUp : ComponentBase
    {
        [Inject]
        private Database Db { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private IModalService Modal { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        [CascadingParameter] private BlazoredModalInstance BlazoredModal { get; set; }

        [Parameter]
        public EventCallback Callback { get; set; }

        /// <summary>
        /// Closes the modal before the wait, so the ad plays with the dialog already gone. Callback
        /// runs after ShowRewardedVideo returns, and the caller decides what the reward does.
        /// </summary>
        private async void YesButtonClicked()
        {
            await BlazoredModal.CloseAsync();
            if (!CrossMauiMTAdmob.Current.IsRewardedLoaded())
            {
                Globals.LoadRewardedVideo();

                // Bounds the wait. Counter starts at 1, and each pass waits one second before the
                // check. Passes at counter 1 to 5 increment, and the pass at 6 breaks, so there
                // are at most six one-second waits.
                int counter = 1;
                while (!CrossMauiMTAdmob.Current.IsRewardedLoaded())
                {
                    await Task.Delay(1000);
                    if(counter > 5)
                    {
                        break;
                    }
                    counter++;
                }
            }
            // Reached whether or not the ad loaded inside the wait, including after the loop gives
            // up.
            Globals.ShowRewardedVideo();
            await Callback.InvokeAsync();

        }

        /// <summary>
        /// Clears the shared disabled flag before closing, so whatever that flag holds back is
        /// usable again after a No.
        /// </summary>
        private async Task Close()
        {
            Globals.IsButtonDisabled = false;
            await BlazoredModal.CloseAsync();
            StateHasChanged();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "alert-main");
            builder.AddMarkupContent(2, "<div style=\"background:black;height:2px;width:stretch;margin-bottom:10px\"></div>");
            builder.AddMarkupContent(3, "<p>You've run out of credits. Please check back tomorrow.</p>");
            builder.AddMarkupContent(4, "<p>OR</p>");
            builder.AddMarkupContent(5, "<p>Do you want to watch a rewarded ad to get 1 Credit?</p>");

            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "row");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "col-12");

            builder.OpenElement(10, "input");
            builder.AddAttribute(11, "type", "button");
            builder.AddAttribute(12, "value", "Yes");
            builder.AddAttribute(13, "class", "btn btn-l btn-lg");
            // Yes binds to the async void handler, so the click does not wait for the ad or the
            // callback to finish.
            builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, YesButtonClicked));
            builder.CloseElement();

            builder.OpenElement(16, "input");
            builder.AddAttribute(17, "type", "button");
            builder.AddAttribute(18, "value", "No");
            builder.AddAttribute(19, "class", "btn btn-r btn-lg");
            builder.AddAttribute(20, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}

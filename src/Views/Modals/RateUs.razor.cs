/*
 * Renders a modal asking the user to leave a store review, with Yes, No and Never buttons. Yes
 * opens the store page before closing; Yes and Never set Globals.NeverShowAgain, while No only
 * closes and leaves the flag as it was. The render tree is written by hand rather than from
 * markup.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Modal;
using Blazored.Modal.Services;
using DradeBex.Models;
using DradeBex.Classes;
using Microsoft.JSInterop;

namespace DradeBex.Views.Modals
{
    public class RateUs : ComponentBase
    {
        /// <summary>
        /// Supplied only when the component is shown by the Blazored modal service; every button
        /// dereferences it to close.
        /// </summary>
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

        /// <summary>
        /// The flag is set only after the launcher returns, so if opening the store page throws,
        /// the modal stays open and the flag is unchanged.
        /// </summary>
        private async Task YesButtonClicked()
        {
            await Microsoft.Maui.ApplicationModel.Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.valtevia.aitalk"));
            Globals.NeverShowAgain = true;
            await Close();
        }
        private async Task Close()
        {
            await BlazoredModal.CloseAsync();
        }

        private async Task NeverClicked()
        {
            Globals.NeverShowAgain = true;
            await BlazoredModal.CloseAsync();
        }

        /// <summary>
        /// Blazor diffs render frames by these sequence numbers, so each call keeps a constant
        /// literal, unique within this method, rather than a counter computed at run time.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // One markup string reused for the five stars in the row below.
            const string star = "<img src=\"/images/star.png\" width=\"35\" class=\"me-1\" alt=\"image\">";

            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "container py-3");
            builder.AddMarkupContent(2, "<p class=\"text-center\">We are a small app developer.<br> If you like this app please support us by reviewing this app.</p>\r\n\r\n    ");
            builder.AddMarkupContent(3, "<h4 class=\"text-center\">Do you want to review now?</h4>\r\n    ");
            builder.AddMarkupContent(4, "<div class=\"star-img text-center mb-2\">" + star + "\r\n        " + star + "\r\n        " + star + "\r\n        " + star + "\r\n        " + star + "</div>\r\n    ");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "review-opn-btn text-center mt-4");

            builder.OpenElement(7, "button");
            builder.AddAttribute(8, "type", "button");
            builder.AddAttribute(9, "class", "btn-review");
            // EventCallback.Factory.Create binds the handler to this component, so Blazor
            // re-renders it after the handler's task completes.
            builder.AddAttribute(10, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, YesButtonClicked));
            builder.AddMarkupContent(11, "<img src=\"/images/yes.png\" width=\"20\" class=\"me-1\" alt=\"image\">Yes");
            builder.CloseElement();
            builder.AddMarkupContent(12, "\r\n        ");

            builder.OpenElement(13, "button");
            builder.AddAttribute(14, "type", "button");
            builder.AddAttribute(15, "class", "btn-review");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.AddMarkupContent(17, "<img src=\"/images/no.png\" width=\"20\" class=\"me-1\" alt=\"image\">No");
            builder.CloseElement();
            builder.AddMarkupContent(18, "\r\n        ");

            builder.OpenElement(19, "button");
            builder.AddAttribute(20, "type", "button");
            builder.AddAttribute(21, "class", "btn-review");
            builder.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, NeverClicked));
            builder.AddMarkupContent(23, "<img src=\"/images/never.png\" width=\"20\" class=\"me-1\" alt=\"image\">Never");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
        }

        /// <summary>
        /// The framework fills these injected services before the first render.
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

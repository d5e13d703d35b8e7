/*
 * Asks for the user's name in a modal and stores it in Globals.Name. A name that is not blank
 * closes the modal and invokes the Callback parameter. A blank or whitespace-only entry shows a
 * toast and leaves the modal open. The text box is bound to UserName through a hand-built two-way
 * binding, and Save reads that property.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using CommunityToolkit.Maui.Alerts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DradeBex.Classes;
using DradeBex.Models;

namespace DradeBex.Views.Modals
{
    public class NamePopUp : ComponentBase
    {
        [Inject]
        private Database Db { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private IModalService Modal { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        string UserName { get; set; }

        [CascadingParameter] private BlazoredModalInstance BlazoredModal { get; set; }

        [Parameter]
        public EventCallback Callback { get; set; }

        /// <summary>
        /// IsNullOrWhiteSpace rejects null, empty and all-space input alike. Accepted text is
        /// stored exactly as typed, with no trimming.
        /// </summary>
        private async Task Save()
        {
            if (!string.IsNullOrWhiteSpace(UserName))
            {
                Globals.Name = UserName;
                // The modal is closed before Callback is invoked, so the callback runs with the
                // dialog already dismissed.
                await BlazoredModal.CloseAsync();
                await Callback.InvokeAsync();
            }
            else
            {
                await Toast.Make("Please enter your name").Show();
            }

        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "d-flex mt-3");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "flex-grow-1 me-2");
            builder.OpenElement(4, "input");
            builder.AddAttribute(5, "type", "text");
            builder.AddAttribute(6, "class", "form-control name-int");
            builder.AddAttribute(7, "name", "name");
            builder.AddAttribute(8, "placeholder", "Enter Your Name");
            builder.AddAttribute(9, "value", BindConverter.FormatValue(UserName));
            // This pairs with SetUpdatesAttributeName to do what @bind does. UserName changes on
            // the change event, which fires when the box loses focus. That happens before the Save
            // button's click, so typed text reaches UserName in time.
            builder.AddAttribute(10, "onchange", EventCallback.Factory.CreateBinder(this, value => UserName = value, UserName));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(12, "div");
            builder.AddAttribute(13, "class", "flex-shrink-0");
            builder.OpenElement(14, "button");
            builder.AddAttribute(15, "class", "btn btn-search");
            builder.AddAttribute(16, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Save));
            builder.AddContent(17, "Save");
            builder.CloseElement();
            builder.CloseElement();

            builder.CloseElement();
        }
    }
}

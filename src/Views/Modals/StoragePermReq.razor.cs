/*
 * Renders a plain modal telling the user that storage write permission is needed to save an image,
 * with a single Close button; it requests nothing itself.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Blazored.Modal;
using Blazored.Modal.Services;
using DradeBex.Models;
using Microsoft.JSInterop;

namespace DradeBex.Views.Modals
{
    public class StoragePermReq : ComponentBase
    {
        /// <summary>
        /// Supplied by the Blazored modal service; Close fails if the component is rendered outside
        /// a modal.
        /// </summary>
        [CascadingParameter] BlazoredModalInstance BlazoredModal { get; set; }

        private async Task Close()
        {
            await BlazoredModal.CloseAsync();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<h3>Write Permissions Required</h3>\r\n\r\n");
            builder.AddMarkupContent(1, "<p>We need write permissions to storage in order to download the image to your device. Please allow write permissions.</p>\r\n\r\n");
            // An input of type button, not a button element, carries the click; its value is the
            // visible label.
            builder.OpenElement(2, "input");
            builder.AddAttribute(3, "type", "button");
            builder.AddAttribute(4, "value", "Close");
            builder.AddAttribute(5, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Close));
            builder.CloseElement();
        }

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

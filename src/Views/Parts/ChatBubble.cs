using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace DradeBex.Views.Parts
{
    /// <summary>
    /// A text bubble in a chat. Text is shown as markup, because replies keep their line breaks as
    /// &lt;br /&gt;. Delete hands Serial back through DeleteItem, as ImageBubble's Delete does.
    /// </summary>
    public abstract class ChatBubble : ComponentBase
    {
        [Parameter]
        public string Text { get; set; }

        [Parameter]
        public Action<int> DeleteItem { get; set; }

        [Parameter]
        public int Serial { get; set; }

        /// <summary>The class that tells whose bubble it is.</summary>
        protected abstract string SpeakerClass { get; }

        private void Delete()
        {
            if (DeleteItem != null)
            {
                DeleteItem(Serial);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "bubble " + SpeakerClass);
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "bubble-text");
            builder.AddMarkupContent(4, Text);
            builder.CloseElement();
            builder.OpenElement(5, "ul");
            builder.AddAttribute(6, "class", "image_button");
            builder.OpenElement(7, "li");
            builder.AddAttribute(8, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Delete));
            builder.AddMarkupContent(9, "<img src=\"/images/delete.png\" width=\"10\" alt>Delete");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
        }
    }
}

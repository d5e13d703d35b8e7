/*
 * Serves the landing route "/" with four boxes: Chat, Task, Voice Chat and People. Each box calls
 * StartChat with a topic, and StartChat moves to the matching /home/{topic} route, where Index
 * picks the tab. Globals.IsButtonDisabled is cleared on every box click before navigating. No box
 * here leads to the art tab. The markup is built by hand in BuildRenderTree.
 */
using Blazored.Modal.Services;
using DradeBex.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DradeBex.Classes;

namespace DradeBex.Views.Pages
{
    [Route("/")]
    public class InitialPage : ComponentBase
    {
        [Inject]
        private Database Db { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        [Inject]
        private IModalService Modal { get; set; }

        [Inject]
        private IJSRuntime JSRuntime { get; set; }

        /// <summary>
        /// Topic strings must match the cases handled in Index's OnParametersSet, or the wrong tab
        /// opens.
        /// </summary>
        public void StartChat(string topic)
        {
            // This runs before the switch, so the flag is cleared even for a topic that matches no
            // case.
            Globals.IsButtonDisabled = false;
            // A topic outside these four cases clears the flag but does not navigate.
            switch (topic)
            {
                case "chat":
                    {
                        // Passing forceLoad false keeps navigation inside the app. Passing replace
                        // false adds a history entry, so going back returns to this page.
                        Navigation.NavigateTo("/home/chat", false, false);
                        break;
                    }
                case "task":
                    {
                        Navigation.NavigateTo("/home/task", false, false);
                        break;
                    }
                case "talk":
                    {
                        Navigation.NavigateTo("/home/talk", false, false);
                        break;
                    }
                case "people":
                    {
                        Navigation.NavigateTo("/home/people", false, false);
                        break;
                    }
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.AddMarkupContent(0, "<div class=\"d-flex align-items-center justify-content-center text-white mt-5 mb-3\"><img src=\"/images/icon.png\" width=\"80\" alt=\"image\"><h3 class=\"ms-2\">AI Chat Buddy</h3></div>");
            builder.AddMarkupContent(1, "<h3 style=\"color:white;text-align:center;\">Choose what you want to do</h3>");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container initial-sec");
            builder.AddAttribute(4, "style", "color:white");

            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "row px-1");

            builder.OpenElement(7, "div");
            builder.AddAttribute(8, "class", "col-6");
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "custom-box");
            // The handler sits on the box div. The Start button inside has no handler of its own,
            // so its click reaches the box by bubbling.
            builder.AddAttribute(11, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StartChat("chat")));
            builder.AddMarkupContent(12, "<img src=\"/images/chat-icon.png\" width=\"40\" height=\"40\"><h2>Chat</h2><p>Talk to AI and ask any question.</p><button class=\"btn btn-light btn-start\">Start</button>");
            builder.CloseElement();
            builder.CloseElement();

            builder.OpenElement(17, "div");
            builder.AddAttribute(18, "class", "col-6");
            builder.OpenElement(19, "div");
            builder.AddAttribute(20, "class", "custom-box");
            builder.AddAttribute(21, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StartChat("task")));
            builder.AddMarkupContent(22, "<img src=\"/images/task-icon.png\" width=\"40\" height=\"40\"><h2>Task</h2><p>Get Expert AI help for anything</p><button class=\"btn btn-light btn-start\">Start</button>");
            builder.CloseElement();
            builder.CloseElement();

            // Closes the first row.
            builder.CloseElement();

            builder.OpenElement(27, "div");
            builder.AddAttribute(28, "class", "row px-1");

            builder.OpenElement(29, "div");
            builder.AddAttribute(30, "class", "col-6");
            // In this row the handler is on the column div, not the inner box. Any click inside
            // the column, padding included, starts the topic.
            builder.AddAttribute(31, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StartChat("talk")));
            builder.AddMarkupContent(32, "<div class=\"custom-box\"><img src=\"/images/voice-icon.png\" width=\"40\" height=\"40\"><h2>Voice Chat</h2><p>Voice chat <br> with AI</p><button class=\"btn btn-light btn-start\">Start</button></div>");
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "col-6");
            builder.AddAttribute(36, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => StartChat("people")));
            // The markup ends with an empty trailing div inside the People box.
            builder.AddMarkupContent(37, "<div class=\"custom-box\"><img src=\"/images/people.png\" width=\"40\" height=\"40\"><h2>People</h2><p>Chat with different personalities</p><button class=\"btn btn-light btn-start\">Start</button><div></div></div>");
            builder.CloseElement();

            builder.CloseElement();

            // Closes the container opened for both rows.
            builder.CloseElement();
        }
    }
}

/*
 * Builds the home view from a top bar, a row of five tab icons and the component for the selected
 * tab. The Topic route segment picks the tab whenever parameters are set. Clicking an icon calls a
 * Show method directly, which changes the flags but not the URL. The top bar's OnDisplayChat
 * raises chatKey and selects the chat tab, which makes the Chat component rebuild.
 */
using DradeBex.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Blazored.Modal.Services;
using DradeBex.Views.Parts;
using DradeBex.Views.Modals;
using Microsoft.AspNetCore.Components.Web;
using DradeBex.Classes;
using Microsoft.JSInterop;
using Blazored.Modal;

namespace DradeBex.Views.Pages
{
    /// <summary>
    /// Home view with five tabs; the Topic route segment picks the tab shown first.
    /// </summary>
    [Route("/home/{Topic}")]
    public class Index : ComponentBase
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
        /// Exactly one of these five flags is true at a time; every Show method sets all five so
        /// that rule holds.
        /// </summary>
        public bool showChat = true;

        public bool showTasks = false;

        public bool showPeople = false;

        public bool showTalk = false;

        public bool showArt = false;

        public void ShowChat()
        {
            showTasks = false;
            showPeople = false;
            showChat = true;
            showTalk = false;
            showArt = false;
        }

        /// <summary>
        /// Tab clicks only flip these flags. Topic and the URL keep their old value until the next
        /// navigation to /home/{Topic}, which runs OnParametersSet again.
        /// </summary>
        public void ShowTasks()
        {
            showChat = false;
            showPeople = false;
            showTasks = true;
            showTalk = false;
            showArt = false;
        }

        public void ShowPeople()
        {
            showChat = false;
            showTasks = false;
            showPeople = true;
            showTalk = false;
            showArt = false;
        }
        public void ShowTalk()
        {
            showChat = false;
            showTasks = false;
            showPeople = false;
            showTalk = true;
            showArt = false;
        }
        public void ShowArt()
        {
            showChat = false;
            showTasks = false;
            showPeople = false;
            showTalk = false;
            showArt = true;
        }
        /// <summary>
        /// Filled from the route segment. Navigating between /home routes reuses this instance, so
        /// the flags carry over unless the new Topic matches a case.
        /// </summary>
        [Parameter]
        public string Topic { get; set; }
        protected override void OnParametersSet()
        {          
            // Values other than the five known topics leave the tab as it is: on a new view, the chat tab.
            switch (Topic)
            {
                case "chat":
                    {
                        ShowChat();
                        break;
                    }
                case "task":
                    {
                        ShowTasks();
                        break;
                    }
                case "talk":
                    {
                        ShowTalk();
                        break;
                    }
                case "people":
                    {
                        ShowPeople();
                        break;
                    }
                case "art":
                    {
                        ShowArt();
                        break;
                    }
            }


        }

        // Bumped each time the top bar shows the chat, so the chat tab is built anew for the
        // chat in Globals.ChatId.
        private int chatKey;

        /// <summary>
        /// This raises the key even when the chat tab is already showing. For example, chatKey
        /// going from 0 to 1 makes the renderer drop the old Chat and create a new one, rather than
        /// updating it.
        /// </summary>
        public void DisplayChat()
        {
            chatKey++;
            ShowChat();
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<TopBar>(0);
            // Created with this as receiver, so Index re-renders after DisplayChat and the new key
            // takes effect.
            builder.AddAttribute(1, "OnDisplayChat", EventCallback.Factory.Create(this, DisplayChat));
            builder.CloseComponent();

            builder.OpenElement(3, "div");
            builder.AddAttribute(4, "class", "top-sec");
            builder.OpenElement(5, "ul");
            // Each tab gets one outer sequence number, 6 to 10. AddTab's region keeps its inner
            // numbers apart from these.
            AddTab(builder, 6, ShowChat, showChat, "/images/Chat.png");
            AddTab(builder, 7, ShowTasks, showTasks, "/images/Task.png");
            AddTab(builder, 8, ShowTalk, showTalk, "/images/Talk.png");
            AddTab(builder, 9, ShowPeople, showPeople, "/images/people.png");
            AddTab(builder, 10, ShowArt, showArt, "/images/Art.png");
            builder.CloseElement();
            builder.CloseElement();

            // Given the one-flag rule, only one of these five blocks renders. The distinct
            // sequence numbers 25 to 29 let the diff tell the components apart, so switching tabs
            // disposes the old one and creates the new one.
            if (showChat)
            {
                builder.OpenComponent<Parts.Chat>(25);
                // A changed chatKey forces a fresh Chat instance in place of the existing one.
                builder.SetKey(chatKey);
                builder.CloseComponent();
            }
            if (showTasks)
            {
                builder.OpenComponent<Tasks>(26);
                builder.CloseComponent();
            }
            if (showPeople)
            {
                builder.OpenComponent<People>(27);
                builder.CloseComponent();
            }
            if (showTalk)
            {
                builder.OpenComponent<Talk>(28);
                builder.CloseComponent();
            }
            if (showArt)
            {
                builder.OpenComponent<Art>(29);
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// Renders one tab icon. OpenRegion gives the inner sequence numbers 0 to 3 their own
        /// scope, so all five calls can reuse them without clashing. The Action is wrapped as an
        /// EventCallback on this component, so a click re-renders Index with the new flags.
        /// </summary>
        private void AddTab(RenderTreeBuilder builder, int sequence, Action onClick, bool selected, string image)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "li");
            builder.AddAttribute(1, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, onClick));
            builder.AddAttribute(2, "class", selected ? "selected" : "unselected");
            // The image path is inserted into the markup as given.
            builder.AddMarkupContent(3, $"<img src=\"{image}\" width=\"20\" class=\"mx-2\" alt>");
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}

/*
 * Lists the saved chats. Each row shows a title and the text of the chat's last conversation. A
 * row can open the chat in the chat tab through Globals.ChatId, or delete the chat together with
 * its conversations. Chats are loaded from Db when the page starts and reloaded after each delete.
 * The conversation lookups for titles are made afresh on every render, once per chat.
 */
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DradeBex.Classes;
using DradeBex.Models;

namespace DradeBex.Views.Pages
{
    [Route("/home/history")]
    public class History : ComponentBase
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
        /// Returns to the chat tab without touching Globals.ChatId, so whichever chat was open
        /// stays open.
        /// </summary>
        private void GoBack()
        {
            Navigation.NavigateTo("/home/chat", false, false);
        }

        /// <summary>
        /// Starts empty, then is replaced by OnInitialized and again after each delete.
        /// </summary>
        private List<ChatManager.Chat> Chats { get; set; } = new List<ChatManager.Chat>();

        protected override void OnInitialized()
        {
            Chats = Db.ChatManager.GetAll();

            base.OnInitialized();
        }

        /// <summary>
        /// Removes the chat record, clears the open-chat id if it pointed here, then deletes each
        /// of the chat's conversations. Finally it reloads the list and re-renders.
        /// </summary>
        public void DeleteChat(ChatManager.Chat chat)
        {
            Db.ChatManager.Delete(chat);
            // With the open chat gone, the next question starts a new chat, as after New Chat.
            if (Globals.ChatId == chat.Id)
            {
                Globals.ChatId = 0;
            }
            // ToList takes a separate list, so the deletes in the loop do not alter the sequence
            // being walked.
            var conversations = Db.ConvoManager.GetConversationbyChatId(chat.Id).ToList();
            foreach (var item in conversations)
            {
                Db.ConvoManager.DeleteConversation(item);
            }
            Chats = Db.ChatManager.GetAll();
            StateHasChanged();
        }

        /// <summary>
        /// Globals.ChatId must be set before navigating, because the chat view reads it to choose
        /// which chat to show.
        /// </summary>
        public void ViewChat(ChatManager.Chat chat)
        {
            Globals.ChatId = chat.Id;
            Navigation.NavigateTo("/home/chat", false, false);
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "history-page");

            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "position-relative");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "back-history position-absolute");
            builder.AddAttribute(6, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, GoBack));
            builder.AddMarkupContent(7, "<img src=\"/images/left-arrow.png\" width=\"20\" alt=\"image\" class=\"ms-3\">");
            builder.CloseElement();
            builder.AddMarkupContent(8, "<h4 class=\"text-white mt-3 text-center\">History</h4>");
            builder.CloseElement();

            // Only the chat count is checked here. If every chat has zero conversations, no rows
            // render and the empty-history message does not appear either.
            if (Chats.Count > 0)
            {
                foreach (var chat in Chats)
                {
                    // Chats with no conversations are skipped entirely.
                    var conversations = Db.ConvoManager.GetConversationbyChatId(chat.Id);
                    if (conversations.Count == 0)
                    {
                        continue;
                    }

                    // The title is the second-to-last conversation's text, and the preview is the
                    // last one's. With 4 conversations, indices 0 to 3, the title comes from index
                    // 2 and the preview from index 3. A chat with only one conversation is titled
                    // "Chat".
                    string title = conversations.Count >= 2
                        ? Db.ConvoManager.GetConversationById(conversations[conversations.Count - 2].Id).Text
                        : "Chat";
                    var lastConversation = Db.ConvoManager.GetConversationById(conversations[conversations.Count - 1].Id);

                    builder.OpenElement(10, "div");
                    builder.AddAttribute(11, "class", "msg-history-sec");

                    builder.OpenElement(12, "div");
                    builder.AddAttribute(13, "class", "msg-que-sec text-white d-flex justify-content-between align-items-baseline");
                    builder.OpenElement(14, "div");
                    builder.AddAttribute(15, "class", "msg-title-h");
                    builder.AddContent(16, title);
                    builder.CloseElement();

                    builder.OpenElement(18, "div");
                    builder.OpenElement(19, "div");
                    builder.AddAttribute(20, "class", "btn-group dropstart");
                    // This dropdown is opened by Bootstrap's data-bs-toggle script, not by a
                    // Blazor handler.
                    builder.AddMarkupContent(21, "<button type=\"button\" class=\"btn btn-transparent border-none pe-0\" data-bs-toggle=\"dropdown\" aria-expanded=\"false\"><img src=\"/images/dots.png\" alt=\"image\" width=\"18\"></button>");
                    builder.OpenElement(22, "ul");
                    builder.AddAttribute(23, "class", "dropdown-menu");
                    builder.OpenElement(24, "li");
                    builder.OpenElement(25, "a");
                    builder.AddAttribute(26, "class", "dropdown-item");
                    // Each foreach pass has its own chat variable, so each Delete item captures
                    // and removes its own chat.
                    builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => DeleteChat(chat)));
                    builder.AddContent(29, "Delete");
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();
                    builder.CloseElement();

                    builder.OpenElement(31, "div");
                    builder.AddAttribute(32, "class", "msg-sec history-des");
                    // Clicking the preview text opens that chat.
                    builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewChat(chat)));
                    builder.AddContent(34, lastConversation.Text);
                    builder.CloseElement();

                    builder.CloseElement();
                }
            }
            else
            {
                // Shown only when the chat list itself is empty.
                builder.AddMarkupContent(35, "<div class=\"text-white text-center empty-sec\"><img src=\"/images/emptybox.png\" width=\"130\" alt=\"images\"><div class=\"empty-history-title\">There is no history</div></div>");
            }

            builder.CloseElement();
        }
    }
}

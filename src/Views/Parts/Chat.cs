/*
 * Shows a chat screen whose render tree is built by hand. It draws either the bubbles of the
 * conversation picked by `Globals.ChatId`, or, when that conversation is empty, up to three recent
 * chats and clickable suggestion prompts, with a question bar under both views. `Ask` checks
 * credits, input and network, and makes sure a chat row exists. It then stores the question, sends
 * the reloaded conversation to `ChatAPI`, and stores the reply. The lists `Conversation` and
 * `Chats`, the bound `Question` text, and the `ShowWait` and `ScrollNeeded` flags are shared
 * state. Handlers change them, and the next render reads them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Maui.Alerts;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using DradeBex.Classes;

namespace DradeBex.Views.Parts
{
    public class Chat : ComponentBase
    {
        /// <summary>
        /// Injected services are filled in before `OnInitialized` runs, so they are null inside the
        /// constructor and may only be used from the lifecycle methods and handlers onward.
        /// </summary>
        [Inject] private Models.Database Db { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }
        [Inject] private Blazored.Modal.Services.IModalService Modal { get; set; }
        [Inject] private IJSRuntime JSRuntime { get; set; }

        private ChatAPI ChatApi;
        private CancellationTokenSource CancelListen;
        /// <summary>
        /// Set once in the constructor from `SpeechToText.Default` and used only by `ListenToggle`.
        /// </summary>
        private readonly ISpeechToText Speech;
        /// <summary>
        /// Read by `BuildRenderTree` to show or hide the spinner while `Ask` waits for the reply.
        /// </summary>
        public bool ShowWait { get; set; }
        public string Question { get; set; }
        /// <summary>
        /// True only while `Speech.Listen` is running, so `ListenToggle` knows whether a tap starts
        /// listening or cancels it.
        /// </summary>
        bool Listening;
        public Models.ConvoManager.Convo Convers { get; set; }
        List<Models.ChatManager.Chat> Chats { get; set; } = new List<Models.ChatManager.Chat>();
        List<Models.ConvoManager.Convo> Conversation { get; set; } = new List<Models.ConvoManager.Convo>();
        /// <summary>
        /// A one-shot request for `OnAfterRenderAsync` to scroll the page down after the next
        /// render.
        /// </summary>
        private bool ScrollNeeded { get; set; }

        /// <summary>
        /// Both fields are created here and not in `OnInitialized`, because they need no injected
        /// service.
        /// </summary>
        public Chat()
        {
            this.Speech = DradeBex.Classes.SpeechToText.Default;
            this.ChatApi = new ChatAPI();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            if (ScrollNeeded)
            {
                // The flag is cleared before the await, so a render that happens during the scroll
                // call does not scroll a second time.
                ScrollNeeded = false;
                await ScrollToBottom();
            }
            await base.OnAfterRenderAsync(firstRender);
        }

        protected override void OnInitialized()
        {
            // Loads the messages of whichever chat `Globals.ChatId` points to, and all chats for
            // the history strip shown when that conversation is empty.
            Conversation = Db.ConvoManager.GetConversationbyChatId(Globals.ChatId);
            Chats = Db.ChatManager.GetAll();
            base.OnInitialized();
        }

        private void SeeAll()
        {
            Navigation.NavigateTo("/home/history");
        }

        /// <summary>
        /// `item` is a conversation row id, the same value passed to each bubble as `Serial`. After
        /// deleting, the list is reloaded from the database so the view matches the stored rows.
        /// </summary>
        private void Delete(int item)
        {
            var convo = Db.ConvoManager.GetConversationById(item);
            Db.ConvoManager.DeleteConversation(convo);
            Conversation = Db.ConvoManager.GetConversationbyChatId(Globals.ChatId);
            StateHasChanged();
        }

        /// <summary>
        /// Switches the global current chat and reloads its messages. `Chats` is not reloaded here,
        /// because the history strip only reads it.
        /// </summary>
        private void ViewChat(int chatId)
        {
            Globals.ChatId = chatId;
            Conversation = Db.ConvoManager.GetConversationbyChatId(Globals.ChatId);
            StateHasChanged();
        }

        public async Task Ask()
        {
            // A subscription skips the credit check. With no subscription, `Globals.Credits` must
            // be at least `CHAT_COST`, or the reward popup is shown instead of asking.
            if (Globals.Credits >= Globals.CHAT_COST || Globals.IsSubscribed)
            {
                if (!string.IsNullOrEmpty(Question))
                {
                    // Either reported Internet access or a WiFi connection profile is enough to
                    // continue.
                    if (Microsoft.Maui.Networking.Connectivity.Current.NetworkAccess == Microsoft.Maui.Networking.NetworkAccess.Internet
                            || Microsoft.Maui.Networking.Connectivity.Current.ConnectionProfiles.Contains(
                                Microsoft.Maui.Networking.ConnectionProfile.WiFi))
                    {
                        // The chat row must exist before the question is stored, because the new
                        // `Convo` takes its `ChatId` from `Globals.ChatId`, which
                        // `CreateChatIfNotExist` may set.
                        Globals.AdsInterstitials.ShowInterstitialAd();
                        // If its the first chat, create a new chat
                        CreateChatIfNotExist();

                        // One `Convo` instance holds the question here. Its text and speaker are
                        // then overwritten with the reply before the second insert.
                        Convers = new Models.ConvoManager.Convo();
                        Convers.ChatId = Globals.ChatId;
                        Convers.Text = Question;
                        Convers.Speaker = Models.ConvoManager.SpeakerEnum.Person;
                        Convers.IsFirstPrompt = false;
                        Db.ConvoManager.InsertConversation(Convers);
                        // Reloaded right after the insert, so the history sent to the API already
                        // ends with this question.
                        Conversation = Db.ConvoManager.GetConversationbyChatId(Convers.ChatId);
                        ShowWait = true;

                        // The text is copied before the input is cleared, so the API call still
                        // gets the question while the box empties on the next render.
                        var question = Question;
                        Question = "";
                        ScrollNeeded = true;
                        string speech = string.Empty;

                        // Any exception from the API call is turned into an apology message, so a
                        // reply row is stored and shown even when the request fails.
                        try
                        {
                            speech = await ChatApi.GetOpenApiGPT3_5(question, Conversation, 250);
                        }
                        catch (Exception)
                        {
                            speech = "I am sorry. I couldn't get a reply from the AI becuase of an error. Are you connected to the Internet?";
                        }

                        Convers.ChatId = Globals.ChatId;
                        // Each newline gets a `<br />` tag before it, so "a\nb" is stored as "a<br
                        // />\nb".
                        Convers.Text = speech.Replace("\n", "<br />\n");
                        Convers.Speaker = Models.ConvoManager.SpeakerEnum.Machine;
                        Convers.IsFirstPrompt = false;
                        Db.ConvoManager.InsertConversation(Convers);
                        Conversation = Db.ConvoManager.GetConversationbyChatId(Convers.ChatId);

                        // The render forced here still has the spinner visible. `Ask` runs as an
                        // `EventCallback` from the form, and when it finishes a new render runs
                        // with `ShowWait` false and `ScrollNeeded` true, which hides the spinner
                        // and scrolls down.
                        StateHasChanged();
                        ShowWait = false;
                        ScrollNeeded = true;

                        if (!Globals.NeverShowAgain)
                        {
                            // 50% chance will show rate popup
                            Random random = new Random();
                            // `Random.Next(1, 3)` returns 1 or 2, so the rating popup opens on
                            // about one answered question in two until `NeverShowAgain` is set.
                            if (random.Next(1, 3) == 1)
                            {
                                var myModalOptions = new Blazored.Modal.ModalOptions()
                                {
                                    Position = Blazored.Modal.ModalPosition.Bottom,
                                    HideCloseButton = true,
                                    HideHeader = true,
                                    Class = "modal-review",
                                    DisableBackgroundCancel = true
                                };

                                Modal.Show<DradeBex.Views.Modals.RateUs>(string.Empty, myModalOptions);
                            }
                        }
                    }
                    else
                    {
                        await Toast.Make("Please check your network connection and try again.", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                    }
                }
                else
                {
                    await Toast.Make("Please write something first", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                }
            }
            else
            {
                // Not enough credits and no subscription: the flag is set and the reward popup is
                // shown.
                Globals.IsButtonDisabled = true;
                var myModalOptions = new Blazored.Modal.ModalOptions()
                {
                    Position = Blazored.Modal.ModalPosition.Bottom,
                    HideCloseButton = true,
                    HideHeader = true,
                    Class = "modal-reward",
                    DisableBackgroundCancel = true
                };

                Modal.Show<DradeBex.Views.Modals.RewardPopUp>(string.Empty, myModalOptions);
            }
        }

        private async Task ScrollToBottom()
        {
            // Calls a JavaScript function named `scrollToBottom`, which the hosting page has to
            // define. If it is missing, the interop call throws inside `OnAfterRenderAsync`.
            await JSRuntime.InvokeVoidAsync("scrollToBottom");
        }

        /// <summary>
        /// Two taps drive one listen session. The first tap asks for permission and starts
        /// listening, and a tap while `Listening` is true cancels through the token source stored
        /// in `CancelListen`.
        /// </summary>
        private async Task ListenToggle()
        {
            if (!Listening)
            {
                // Request user permissions
                if (await Speech.RequestPermissions())
                {
                    // A fresh token source is made for each session, so cancelling one session
                    // never affects the next.
                    CancelListen = new CancellationTokenSource();
                    var cancelToken = CancelListen.Token;
                    // Set while the listen runs, so only a tap during it cancels.
                    Listening = true;
                    try
                    {
                        // Partial results are appended to `Question` with a trailing space as they
                        // arrive. The final text returned by `Listen` then replaces everything
                        // appended.
                        Question = await Speech.Listen(CultureInfo.GetCultureInfo("en-us"),
                        new Progress<string>(partialText =>
                        {
                            Question += partialText + " ";
                        }), cancelToken);

                        Listening = false;
                    }
                    catch (Exception exc)
                    {
                        // Any failure, cancellation included, ends up here. The error message is
                        // shown as a toast and listening is marked as stopped.
                        await Toast.Make(exc.Message, CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show(cancelToken);
                        Listening = false;
                    }
                }
                else
                {
                    await Toast.Make("Permission denied", CommunityToolkit.Maui.Core.ToastDuration.Short, 14).Show();
                    Listening = false;
                }
            }
            else
            {
                // `CancelListen` is not null here, because `Listening` only becomes true after the
                // token source has been created.
                CancelListen.Cancel();
                Listening = false;
            }
        }

        /// <summary>
        /// Only creates a chat when none exist or when `Globals.ChatId` is 0. Otherwise the current
        /// chat is kept as it is.
        /// </summary>
        private void CreateChatIfNotExist()
        {
            var chats = Db.ChatManager.GetAll();
            var chatFullName = string.Empty;
            if (chats.Count() == 0)
            {
                // The first chat ever gets the topic "chat_1". Its id is then read back by topic
                // name and made current.
                chatFullName = "chat_1";
                Models.ChatManager.Chat chat = new Models.ChatManager.Chat()
                {
                    Topic = chatFullName
                };
                Db.ChatManager.Insert(chat);
                var id = Db.ChatManager.GetIdByTopicName(chatFullName);
                Globals.ChatId = id;
            }
            else
            {
                if (Globals.ChatId == 0)
                {
                    // New Chat
                    var recentChatId = chats[chats.Count - 1].Id;
                    var chatName = Db.ChatManager.GetChatById(recentChatId).Topic;

                    // The topic must look like prefix_number. For example "chat_4" splits into
                    // "chat" and 4, giving "chat_5". A topic with no underscore, or no number
                    // after it, makes this parse throw.
                    var chatPrefix = chatName.Split("_")[0];
                    var chatNum = int.Parse(chatName.Split('_')[1]);

                    chatNum = chatNum + 1;
                    chatFullName = $"{chatPrefix}_{chatNum}";

                    Models.ChatManager.Chat chat = new Models.ChatManager.Chat()
                    {
                        Topic = chatFullName
                    };
                    Db.ChatManager.Insert(chat);
                    // The id of the inserted row is found again by its topic name and becomes the
                    // current chat.
                    var id = Db.ChatManager.GetIdByTopicName(chatFullName);
                    Globals.ChatId = id;
                }
            }
        }

        // Helper function to choose prompt based on input
        private string ChoosePrompt(string prompt)
        {
            // Maps a suggestion key to the full prompt text. An unknown key gives an empty string,
            // which `Ask` then rejects with the "write something" toast.
            switch (prompt)
            {
                case "WriteStory":
                    return "Write a short story about a lost treasure hidden in a mysterious cave.";
                case "WriteParagraph":
                    return "Write a short paragraph on a historical event that fascinates you the most.";
                case "WriteRecipe":
                    return "Write a recipe for a classic spaghetti carbonara, including ingredient quantities and step-by-step instructions.";
                case "WriteEmail":
                    return "Write a sick leave application to your HR";
                case "ExplainQuantum":
                    return "Explain the basics of quantum physics.";
                case "ExplainEconomics":
                    return "Explain the concept of supply and demand in economics.";
                case "ExplainAI":
                    return "Explain the concept of artificial intelligence.";
                case "ExplainPhotosynthesis":
                    return "Describe the process of photosynthesis.";
                default:
                    return string.Empty;
            }
        }

        // Helper function to use the selected prompt
        private void UsePrompt(string prompt)
        { Question = ChoosePrompt(prompt); }

        /// <summary>
        /// The sequence numbers are fixed per source position, as Blazor's diffing requires. Each
        /// helper opens a region, so it can number its own frames from 0 without clashing with the
        /// numbers used here.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "chatarea");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            // Messages take the place of the welcome screen. Once the conversation has any entry,
            // the history strip and the suggestions are no longer rendered.
            if (Conversation.Count > 0)
            {
                foreach (var item in Conversation)
                {
                    // A machine entry uses `AIBubble`. Every other speaker uses `MeBubble`.
                    if (item.Speaker == Models.ConvoManager.SpeakerEnum.Machine)
                    {
                        RenderBubble<AIBubble>(builder, 4, item);
                    }
                    else
                    {
                        RenderBubble<MeBubble>(builder, 5, item);
                    }
                }
            }
            else
            {
                // The history strip only appears when at least one chat exists. The greeting and
                // suggestions show either way.
                if (Chats.Count() > 0)
                {
                    RenderHistory(builder, 6);
                }
                builder.AddMarkupContent(7, "<div class=\"msg-sec\"><b>Hi! I am your AI friend. What can I do for you? Ask anything or pick a suggestion below!</b></div>");
                builder.AddMarkupContent(8, "<div class=\"msg-title-sec\"><img src=\"/images/writing.png\" class=\"me-2\" width=\"25\" alt=\"image\">Write Anything</div>");
                // Each suggestion's visible text matches what `ChoosePrompt` returns for its key,
                // except for the trailing period on the email one.
                RenderSuggestion(builder, 9, "WriteEmail", "Write a sick leave application to your HR.");
                RenderSuggestion(builder, 10, "WriteStory", "Write a short story about a lost treasure hidden in a mysterious cave.");
                RenderSuggestion(builder, 11, "WriteParagraph", "Write a short paragraph on a historical event that fascinates you the most.");
                RenderSuggestion(builder, 12, "WriteRecipe", "Write a recipe for a classic spaghetti carbonara, including ingredient quantities and step-by-step instructions.");

                builder.AddMarkupContent(13, "<div class=\"msg-title-sec\"><img src=\"/images/presentation.png\" class=\"me-2\" width=\"25\" alt=\"image\">Ask Me Anything</div>");
                RenderSuggestion(builder, 14, "ExplainQuantum", "Explain the basics of quantum physics.");
                RenderSuggestion(builder, 15, "ExplainEconomics", "Explain the concept of supply and demand in economics.");
                RenderSuggestion(builder, 16, "ExplainAI", "Explain the concept of artificial intelligence.");
                RenderSuggestion(builder, 17, "ExplainPhotosynthesis", "Describe the process of photosynthesis.");
            }
            builder.OpenElement(18, "div");
            // The attribute is given the negated flag, so the spinner carries `hidden` whenever
            // `ShowWait` is false.
            builder.AddAttribute(19, "hidden", !ShowWait);
            builder.AddAttribute(20, "class", "spinner");
            builder.AddMarkupContent(21, "<img width=\"48\" src=\"/images/spinner.svg\">");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();

            // The question bar is rendered after the chat area section closes, so it sits outside
            // the scrolling container.
            RenderQuestionBar(builder, 22);
        }

        /// <summary>
        /// Generic over the bubble component, so both speakers share one frame layout. Each bubble
        /// gets its text, the `Delete` handler and the row id as `Serial`.
        /// </summary>
        private void RenderBubble<TBubble>(RenderTreeBuilder builder, int sequence, Models.ConvoManager.Convo item)
            where TBubble : IComponent
        {
            builder.OpenRegion(sequence);
            builder.OpenComponent<TBubble>(0);
            builder.AddAttribute(1, "Text", item.Text);
            builder.AddAttribute(2, "DeleteItem", new Action<int>(Delete));
            builder.AddAttribute(3, "Serial", item.Id);
            builder.CloseComponent();
            builder.CloseRegion();
        }

        /// <summary>
        /// Lists at most three chats, taken from the start of `Chats`. Chats with no messages still
        /// use up one of the three slots but draw nothing.
        /// </summary>
        private void RenderHistory(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            var count = 0;
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "history-sec mb-4");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "d-flex flex-row justify-content-between align-items-center");
            builder.AddMarkupContent(4, "<h4 class=\"text-white\">History</h4>");
            builder.OpenElement(5, "div");
            builder.AddAttribute(6, "class", "text-white text-decoration-underline");
            builder.AddAttribute(7, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, SeeAll));
            builder.AddContent(8, "See All");
            builder.CloseElement();
            builder.CloseElement();
            builder.OpenElement(9, "div");
            builder.AddAttribute(10, "class", "scrolling-wrap");
            foreach (var chat in Chats)
            {
                if (count == 3)
                {
                    break;
                }
                // Runs a database query for each shown chat on every render of the welcome screen.
                var convos = Db.ConvoManager.GetConversationbyChatId(chat.Id);
                if (convos.Count() > 0)
                {
                    var chatTitle = string.Empty;
                    // With two or more messages, the title is the text of the second-to-last
                    // entry. With one message, the title falls back to "Chat".
                    if (convos.Count() >= 2)
                    {
                        chatTitle = Db.ConvoManager.GetConversationById(convos[convos.Count() - 2].Id).Text;
                    }
                    else
                    {
                        chatTitle = "Chat";
                    }

                    // The preview line below the title is the text of the chat's most recent
                    // entry.
                    var lastChat = Db.ConvoManager.GetConversationById(convos[convos.Count() - 1].Id);
                    builder.OpenElement(11, "div");
                    builder.AddAttribute(12, "class", "history-msg scroll-msg-sec");
                    // Clicking a history card makes that chat current through `ViewChat`. The
                    // conversation then becomes non-empty and the bubbles replace the welcome
                    // screen.
                    builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ViewChat(chat.Id)));
                    builder.OpenElement(14, "h6");
                    builder.AddAttribute(15, "class", "text-white msg-title-h");
                    builder.AddContent(16, chatTitle);
                    builder.CloseElement();
                    builder.OpenElement(17, "div");
                    builder.AddAttribute(18, "class", "history-des");
                    builder.AddContent(19, lastChat.Text);
                    builder.CloseElement();
                    builder.CloseElement();
                }
                count++;
            }
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderSuggestion(RenderTreeBuilder builder, int sequence, string prompt, string text)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "div");
            builder.AddAttribute(1, "class", "msg-sec");
            // Clicking a suggestion only fills the input through `UsePrompt`. The user still has
            // to submit the form to ask.
            builder.AddAttribute(2, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => UsePrompt(prompt)));
            builder.AddContent(3, text);
            builder.CloseElement();
            builder.CloseRegion();
        }

        private void RenderQuestionBar(RenderTreeBuilder builder, int sequence)
        {
            builder.OpenRegion(sequence);
            builder.OpenElement(0, "section");
            builder.AddAttribute(1, "class", "que-sec");
            builder.OpenElement(2, "div");
            builder.AddAttribute(3, "class", "container");
            builder.OpenElement(4, "div");
            builder.AddAttribute(5, "class", "row");
            builder.OpenElement(6, "div");
            builder.AddAttribute(7, "class", "col-lg-12");
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "style", "position: relative;");

            // The mic button is placed outside the form, so tapping it toggles listening and does
            // not submit.
            builder.OpenElement(10, "button");
            builder.AddAttribute(11, "name", "btnSpeak");
            builder.AddAttribute(12, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ListenToggle));
            builder.AddAttribute(13, "class", "mic-btn");
            builder.AddMarkupContent(14, "<img src=\"/images/mic.png\" width=\"15\" alt>");
            builder.CloseElement();

            builder.OpenElement(15, "form");
            // Submitting the form, by the send button or by the keyboard's send key, runs `Ask` as
            // an `EventCallback`, which triggers a render when it completes.
            builder.AddAttribute(16, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, Ask));
            builder.OpenElement(17, "input");
            builder.AddAttribute(18, "id", "question");
            builder.AddAttribute(19, "name", "question");
            builder.AddAttribute(20, "type", "text");
            builder.AddAttribute(21, "enterkeyhint", "send");
            builder.AddAttribute(22, "placeholder", "What's your question?");
            builder.AddAttribute(23, "class", "form-control");
            // Manual two-way binding: the value is written from `Question`, and `onchange` writes
            // back into it. `SetUpdatesAttributeName` lets the renderer know the browser updates
            // `value` itself.
            builder.AddAttribute(24, "value", BindConverter.FormatValue(Question));
            builder.AddAttribute(25, "onchange", EventCallback.Factory.CreateBinder(this, value => Question = value, Question));
            builder.SetUpdatesAttributeName("value");
            builder.CloseElement();
            builder.AddMarkupContent(26, "<button type=\"submit\" class=\"send-btn\" name=\"btnSend\" id=\"btnSend\"><img src=\"/images/send.png\" width=\"15\" alt></button>");
            builder.CloseElement();

            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseRegion();
        }
    }
}

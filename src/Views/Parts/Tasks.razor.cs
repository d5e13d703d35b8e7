/*
 * Shows a row of task categories and a chat that runs the task the user picks. A task's questions
 * are asked one at a time, the answers are collected, and a prompt built by the task is then sent
 * to the chat service. GoTask picks a task and either starts asking its Requests or sends its
 * Prompt straight away through GoPrompt. GoPrompt checks credits, input and network, then either
 * records a task answer (moving on with RequestInput) or sends free text through GetReply. Every
 * path shares the Conversation list, which BuildRenderTree draws as bubbles, and the ScrollNeeded
 * flag, which OnAfterRenderAsync turns into a scroll to the bottom after the next render.
 */
using System.Globalization;
using Blazored.Modal;
using Blazored.Modal.Services;
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.Networking;
using Plugin.MauiMTAdmob;
using DradeBex.Classes;
using DradeBex.Models;
using DradeBex.Views.Modals;

namespace DradeBex.Views.Parts;

public class Tasks : ComponentBase
{
    /// <summary>
    /// Category key whose tab is drawn as selected; it starts as "all" to match the list the
    /// constructor loads.
    /// </summary>
    public string SelectedCat { get; set; } = "all";
    [Inject] Database Db { get; set; }
    ChatAPI ChatApi;
    private string Input { get; set; } = "";
    /// <summary>
    /// Every message shown or sent, in order. Entries with IsFirstPrompt set stay in the list
    /// handed to the chat call in GetReply but are not drawn.
    /// </summary>
    private List<Convo> Conversation = new();
    /// <summary>
    /// Tasks of the selected category. The indices captured by the rendered task rows and used by
    /// GoTask refer to positions in this list.
    /// </summary>
    private List<TaskBuilder.Task> TaskList;
    private TaskBuilder.Task CurrentTask;
    /// <summary>
    /// Index of the next request to ask. RequestInput sets it one past the request it shows, so it
    /// equals the number of requests asked so far.
    /// </summary>
    private int CurrentInputIndex;
    private bool ShowInput { get; set; }
    private bool ShowWait { get; set; }
    /// <summary>
    /// When true, submitted text is stored as an answer to CurrentTask instead of being sent as a
    /// free chat message.
    /// </summary>
    public bool UseTaskInput { get; set; }
    /// <summary>
    /// Set whenever a message is added; it is read and cleared after the next render to scroll the
    /// chat down.
    /// </summary>
    private bool ScrollNeeded { get; set; }
    /// <summary>
    /// Created fresh for each listen, so that a second tap on the mic can cancel the one running.
    /// </summary>
    private CancellationTokenSource CancelListen;
    private readonly ISpeechToText Speech;
    [Inject] NavigationManager Navigation { get; set; }
    [Inject] IModalService Modal { get; set; }
    [Inject] IJSRuntime JSRuntime { get; set; }
    private bool Listening = false;
    
    /// <summary>
    /// Takes the platform speech recognizer and loads the "all" task list, so the first render has
    /// rows before any category is chosen.
    /// </summary>
    public Tasks()
    {
        Speech = SpeechToText.Default;
        ChatApi = new ChatAPI();
        TaskList = TaskBuilder.GetAvailableTasks("all");
    }
    
    /// <summary>
    /// Sends the text in Input. The checks run in order: enough credits or a subscription, then
    /// non-empty input, then network. Failing the first opens the reward pop-up; the others show a
    /// toast and leave Input as it was. isFirstPrompt marks the message as hidden from the chat
    /// view.
    /// </summary>
    public async Task GoPrompt(bool isFirstPrompt)
    {
        if (Globals.Credits >= Globals.CHAT_COST || Globals.IsSubscribed)
        {
            if (!string.IsNullOrEmpty(Input))
            {
                // Counts as online when the OS reports internet access, or when any WiFi profile
                // is present.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet ||
                    Connectivity.ConnectionProfiles.Contains(ConnectionProfile.WiFi))
                {
                    Globals.AdsInterstitials.ShowInterstitialAd();
                    // The typed text is added as a person message in both modes; isFirstPrompt
                    // hides it when it came from GoTask.
                    Conversation.Add(new Convo
                        { Speaker = Convo.SpeakerEnum.Person, Text = Input, IsFirstPrompt = isFirstPrompt });
                    // In task mode the text answers the request shown last. The answer is recorded
                    // before the code checks whether more requests remain.
                    if (UseTaskInput)
                    {
                        CurrentTask.Answers.Add(Input);
                        ScrollNeeded = true;
                        Input = "";
                        // With two requests: GoTask asks request 0 and sets the index to 1. The
                        // first answer finds 1 < 2 and asks request 1, setting the index to 2. The
                        // second answer finds 2 >= 2 and builds the prompt.
                        if (CurrentInputIndex >= CurrentTask.Requests.Count)
                        {
                            // The prompt built by the task is added as a hidden person message and
                            // sent with a limit of 50. Task mode ends only after the reply has
                            // been added.
                            var newPrompt = CurrentTask.GeneratePrompt();
                            Conversation.Add(new Convo
                                { Speaker = Convo.SpeakerEnum.Person, Text = newPrompt, IsFirstPrompt = true });
                            await GetReply(newPrompt, 50);
                            UseTaskInput = false;
                        }
                        else
                        {
                            RequestInput(CurrentInputIndex);
                        }

                        ScrollNeeded = true;
                    }
                    else
                    {
                        ScrollNeeded = true;
                        // Input is copied and cleared before the await, so the box empties while
                        // the reply is pending; free chat uses a limit of 250.
                        var tempInput = Input;
                        Input = "";
                        await GetReply(tempInput, 250);
                    }
                }
                else
                {
                    await Toast.Make("Please check your network connection and try again.", ToastDuration.Short)
                        .Show();
                }
            }
            else
            {
                await Toast.Make("Please input something!", ToastDuration.Short).Show();
            }
        }
        else
        {
            // Without credits the send is replaced by the reward pop-up. IsButtonDisabled is set
            // first, as WatchRewardAd in the top bar also does before showing the same pop-up.
            Globals.IsButtonDisabled = true;
            var options = new ModalOptions
            {
                Position = ModalPosition.Bottom,
                HideCloseButton = true,
                HideHeader = true,
                Class = "modal-reward",
                DisableBackgroundCancel = true
            };
            Modal.Show<RewardPopUp>(string.Empty, options);
        }
    }

    /// <summary>
    /// Starts a new empty list; earlier messages are dropped from this view.
    /// </summary>
    void ClearConversation()
    {
        Conversation = new();
    }

    /// <summary>
    /// A tap either starts listening or, while a listen is running, cancels it. Permission is asked
    /// on every start. Partial results are appended to Input as they arrive, and the final result
    /// then replaces the whole of Input.
    /// </summary>
    private async Task ListenToggle()
    {
        if (!Listening)
        {
            if (await Speech.RequestPermissions())
            {
                CancelListen = new CancellationTokenSource();
                var cancelToken = CancelListen.Token;
                // Set while the listen runs, so only a tap during it cancels.
                Listening = true;

                try
                {
                    // The recognizer language is fixed to US English, whatever the device culture.
                    Input = await Speech.Listen(CultureInfo.GetCultureInfo("en-us"),
                        new Progress<string>(partialText =>
                        {
                            Input += partialText + " ";
                        }), cancelToken);
                    Listening = false;
                }
                catch (Exception exception)
                {
                    // Any failure of the listen is shown as a toast with its message and ends the
                    // listening state.
                    await Toast.Make(exception.Message, ToastDuration.Short)
                        .Show(cancelToken);
                    Listening = false;
                }
            }
            else
            {
                await Toast.Make("Permission denied", ToastDuration.Short)
                    .Show();
                Listening = false;
            }
        }
        else
        {
             // Cancelling stops the running Listen. Listening is reset here as well, so the next
             // tap starts a new listen.
             CancelListen.Cancel();
             Listening = false;
             
        }
    }

    /// <summary>
    /// Shows request inputIndex as a machine message and moves CurrentInputIndex past it; callers
    /// pass an index below Requests.Count.
    /// </summary>
    void RequestInput(int inputIndex)
    {
        Conversation.Add(new Convo { Speaker = Convo.SpeakerEnum.Machine, Text = CurrentTask.Requests[inputIndex] });
        CurrentInputIndex = inputIndex + 1;
        ScrollNeeded = true;
    }

    /// <summary>
    /// Starts the task at taskIndex in the current TaskList, wiping the chat first. The chat area
    /// is opened at the end even when the direct prompt could not be sent.
    /// </summary>
    private async Task GoTask(int taskIndex)
    {
        ClearConversation();
        CurrentTask = TaskList[taskIndex];
        // A task done before in this list still holds its answers; this run starts without them.
        CurrentTask.Answers.Clear();
        CurrentInputIndex = 0;
        if (CurrentTask.Requests.Count > 0)
        {
            RequestInput(CurrentInputIndex);
            UseTaskInput = true;
        }
        else
        {
            // GoPrompt reads Input, so a task with no requests puts its Prompt there and sends it
            // as a hidden first prompt, not as an answer to a task left midway.
            UseTaskInput = false;
            Input = CurrentTask.Prompt;
            bool isFirstPrompt = true;
            await GoPrompt(isFirstPrompt);
            // Cleared again because GoPrompt leaves Input untouched when it stops at the credit or
            // network check, which would otherwise leave the task prompt in the text box.
            Input = string.Empty;
        }

        ShowInput = true;
    }

    /// <summary>
    /// Shows the spinner, then calls the chat service with the prompt, the conversation so far and
    /// the length limit, and appends the reply as a machine message. Both callers add the person
    /// message before calling, so the history passed already contains it.
    /// </summary>
    public async Task GetReply(string prompt, int maxTokens)
    {
        ShowWait = true;
        string resultText;
        try
        {
            resultText = await ChatApi.GetOpenApiGPT3_5(prompt, Conversation, maxTokens);
        }
        catch (Exception)
        {
            resultText =
                "I am sorry. I couldn't get a reply from the AI becuase of an error. Are you connected to the Internet?";
        }

        // Newlines are turned into HTML line breaks before storing, so the stored text carries
        // that markup.
        Conversation.Add(new Convo
            { Text = resultText.Replace("\n", "<br />\n"), Speaker = Convo.SpeakerEnum.Machine, IsFirstPrompt = false });
        ShowWait = false;
        ScrollNeeded = true;
        if (!Globals.NeverShowAgain)
        {
            var rnd = new Random();
            // Next(1, 3) returns 1 or 2, so the rating pop-up shows after about half of the
            // replies until NeverShowAgain is set.
            if (rnd.Next(1, 3) == 1)
            {
                var options = new ModalOptions
                {
                    Position = ModalPosition.Bottom,
                    HideCloseButton = true,
                    HideHeader = true,
                    Class = "modal-review",
                    DisableBackgroundCancel = true
                };
                Modal.Show<RateUs>(string.Empty, options);
            }
        }
    }

    async Task ScrollToBottom()
    {
        // Calls a JavaScript function named scrollToBottom on the host page; if the page does not
        // define it, the interop call throws.
        await JSRuntime.InvokeVoidAsync("scrollToBottom");
    }

    /// <summary>
    /// Scrolls only when a change flagged it. The flag is cleared before the call, so each batch of
    /// new messages scrolls once.
    /// </summary>
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        if (ScrollNeeded)
        {
            ScrollNeeded = false;
            await ScrollToBottom();
        }

        await base.OnAfterRenderAsync(firstRender);
    }
    
    /// <summary>
    /// item is the Serial given to the bubble, which is the entry's position in Conversation,
    /// hidden entries included.
    /// </summary>
    void Delete(int item)
    {
        Conversation.RemoveAt(item);
        StateHasChanged();
    }
   
    /// <summary>
    /// Swapping the list changes what every row index refers to; the re-render after the click
    /// redraws the rows to match.
    /// </summary>
    public void SelectCat(string cat)
    {
        SelectedCat = cat;
        TaskList = TaskBuilder.GetAvailableTasks(cat);
    }

    /// <summary>
    /// Sequence numbers are fixed per source position, as Blazor's diff expects. Inside the loops
    /// every item reuses the same numbers and is matched by its position.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "class", "chatarea");

        builder.OpenElement(2, "section");
        builder.AddAttribute(3, "class", "link-sec");
        builder.OpenElement(4, "div");
        builder.AddAttribute(5, "class", "container");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "row");
        builder.OpenElement(8, "div");
        builder.AddAttribute(9, "class", "col-lg-12 text-center");
        builder.OpenElement(10, "ul");
        builder.AddAttribute(11, "class", "top-link");

        builder.OpenElement(12, "li");
        // Each tab is drawn as selected by comparing its key with SelectedCat, and clicking it
        // loads that category.
        builder.AddAttribute(13, "class", SelectedCat == "all" ? "selected" : "unselected");
        builder.AddAttribute(14, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCat("all")));
        builder.AddContent(15, "All ");
        builder.CloseElement();
        builder.AddMarkupContent(16, "\r\n                        ");

        builder.OpenElement(17, "li");
        builder.AddAttribute(18, "class", SelectedCat == "social" ? "selected" : "unselected");
        builder.AddAttribute(19, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCat("social")));
        builder.AddContent(20, "Social ");
        builder.CloseElement();
        builder.AddMarkupContent(21, "\r\n                        ");

        builder.OpenElement(22, "li");
        builder.AddAttribute(23, "class", SelectedCat == "work" ? "selected" : "unselected");
        builder.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCat("work")));
        builder.AddContent(25, "Work ");
        builder.CloseElement();
        builder.AddMarkupContent(26, "\r\n                        ");

        builder.OpenElement(27, "li");
        builder.AddAttribute(28, "class", SelectedCat == "fun" ? "selected" : "unselected");
        builder.AddAttribute(29, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCat("fun")));
        builder.AddContent(30, "Fun ");
        builder.CloseElement();
        builder.AddMarkupContent(31, "\r\n                        ");

        builder.OpenElement(32, "li");
        builder.AddAttribute(33, "class", SelectedCat == "education" ? "selected" : "unselected");
        builder.AddAttribute(34, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCat("education")));
        builder.AddContent(35, "Education ");
        builder.CloseElement();
        builder.AddMarkupContent(36, "\r\n                        ");

        builder.OpenElement(37, "li");
        builder.AddAttribute(38, "class", SelectedCat == "health" ? "selected" : "unselected");
        builder.AddAttribute(39, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => SelectCat("health")));
        builder.AddContent(40, "Health ");
        builder.CloseElement();

        builder.CloseElement(); // ul
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement(); // link-sec
        builder.AddMarkupContent(41, "\r\n\r\n    ");

        builder.OpenElement(42, "section");
        builder.AddAttribute(43, "class", "mid-sec my-4");
        int index = 0;
        foreach (var task in TaskList)
        {
            // Copied per row so that each click handler keeps its own index instead of the loop
            // counter's final value.
            int taskIndex = index;
            builder.OpenElement(44, "div");
            builder.AddAttribute(45, "class", "row my-2");
            builder.AddAttribute(46, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => GoTask(taskIndex)));
            builder.OpenElement(47, "div");
            builder.AddAttribute(48, "class", "col-12");
            builder.OpenElement(49, "div");
            builder.AddAttribute(50, "class", "mid-content-top");
            builder.OpenElement(51, "div");
            builder.OpenElement(52, "span");
            builder.AddAttribute(53, "class", "taskHead");
            builder.AddContent(54, task.TaskName);
            builder.CloseElement();
            builder.AddMarkupContent(55, "\r\n                            <br>\r\n                            ");
            builder.OpenElement(56, "span");
            builder.AddAttribute(57, "class", "taskText");
            builder.AddContent(58, task.TaskDescription);
            builder.CloseElement();
            builder.CloseElement();
            builder.AddMarkupContent(59, "\r\n                        <img src=\"/images/play.png\" width=\"15\" alt>");
            builder.CloseElement();
            builder.CloseElement();
            builder.CloseElement();
            index++;
        }

        builder.OpenElement(60, "div");
        // The conversation and the spinner stay hidden until GoTask sets ShowInput.
        builder.AddAttribute(61, "hidden", !ShowInput);
        index = 0;
        builder.OpenElement(62, "div");
        foreach (var convo in Conversation)
        {
            // Hidden entries are skipped but still counted, keeping Serial equal to the list
            // position that Delete removes.
            if (!convo.IsFirstPrompt)
            {
                if (convo.Speaker == Convo.SpeakerEnum.Machine)
                {
                    builder.OpenComponent<AIBubble>(63);
                    builder.AddAttribute(64, "Text", convo.Text);
                    builder.AddAttribute(65, "DeleteItem", new Action<int>(Delete));
                    builder.AddAttribute(66, "Serial", index);
                    builder.CloseComponent();
                }
                else
                {
                    builder.OpenComponent<MeBubble>(67);
                    builder.AddAttribute(68, "Text", convo.Text);
                    builder.AddAttribute(69, "DeleteItem", new Action<int>(Delete));
                    builder.AddAttribute(70, "Serial", index);
                    builder.CloseComponent();
                }
            }

            index++;
        }
        builder.CloseElement();
        builder.AddMarkupContent(71, "\r\n\r\n            ");

        builder.OpenElement(72, "div");
        // The spinner is visible only while GetReply waits for the chat service.
        builder.AddAttribute(73, "hidden", !ShowWait);
        builder.AddAttribute(74, "class", "spinner");
        builder.AddMarkupContent(75, "<img width=\"48\" src=\"/images/spinner.svg\">");
        builder.CloseElement();

        builder.CloseElement(); // hidden input area
        builder.CloseElement(); // mid-sec
        builder.CloseElement(); // chatarea
        builder.AddMarkupContent(76, "\r\n\r\n");

        builder.OpenElement(77, "section");
        builder.AddAttribute(78, "class", "que-sec");
        // The mic and the text input appear only once a task has been started.
        builder.AddAttribute(79, "hidden", !ShowInput);
        builder.OpenElement(80, "div");
        builder.AddAttribute(81, "class", "container");
        builder.OpenElement(82, "div");
        builder.AddAttribute(83, "class", "row");
        builder.OpenElement(84, "div");
        builder.AddAttribute(85, "class", "col-lg-12");
        builder.OpenElement(86, "div");
        builder.AddAttribute(87, "style", "position: relative;");

        builder.OpenElement(88, "button");
        builder.AddAttribute(89, "name", "btnListen");
        builder.AddAttribute(90, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ListenToggle));
        builder.AddAttribute(91, "id", "btnListen");
        builder.AddAttribute(92, "class", "mic-btn");
        builder.AddMarkupContent(93, "<img src=\"/images/mic.png\" width=\"15\" alt>");
        builder.CloseElement();
        builder.AddMarkupContent(94, "\r\n                    ");

        builder.OpenElement(95, "form");
        // Submitting the form sends the text as a visible message; GoPrompt decides whether it
        // counts as a task answer.
        builder.AddAttribute(96, "onsubmit", EventCallback.Factory.Create<EventArgs>(this, () => GoPrompt(false)));
        builder.OpenElement(97, "input");
        builder.AddAttribute(98, "id", "input");
        builder.AddAttribute(99, "name", "input");
        builder.AddAttribute(100, "type", "text");
        builder.AddAttribute(101, "enterkeyhint", "send");
        builder.AddAttribute(102, "placeholder", "What do you want to do?");
        builder.AddAttribute(103, "class", "form-control");
        // Two-way binding: the box shows Input and its change event writes back to it.
        // SetUpdatesAttributeName tells the diff that the browser changes value itself.
        builder.AddAttribute(104, "value", BindConverter.FormatValue(Input));
        builder.AddAttribute(105, "onchange", EventCallback.Factory.CreateBinder(this, value => Input = value, Input));
        builder.SetUpdatesAttributeName("value");
        builder.CloseElement();
        builder.AddMarkupContent(106, "\r\n                        ");
        builder.AddMarkupContent(107, "<button type=\"submit\" class=\"send-btn\" name=\"btnSend\" id=\"btnSend\"><img src=\"/images/send.png\" width=\"15\" alt></button>");
        builder.CloseElement(); // form

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement(); // que-sec
    }
}

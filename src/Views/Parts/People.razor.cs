/*
 * A Blazor component that lets the user pick a personality from a searchable list and then chat
 * with it. GoPerson switches DisplayMode to Chat, clears Conversation and sends the chosen
 * person's Prompt through Ask as the first turn. Ask checks credits or subscription, then a
 * non-empty Question, then the network. It appends the user and machine Convo entries around the
 * ChatApi call. Question can also be filled by ListenToggle's speech recognition. On first start
 * without a stored name, a name modal is shown, and its callback reloads the list.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.AspNetCore.Components;
using DradeBex.Classes;
using DradeBex.Models;
using DradeBex.Views.Modals;
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.JSInterop;
using static Android.Gms.Ads.Nativead.NativeAd;

namespace DradeBex.Views.Parts;
public partial class People : ComponentBase
{
    /// <summary>
    /// Selects which view the component renders; it starts at PeopleList and GoPerson switches it
    /// to Chat.
    /// </summary>
    public enum Mode
    {
        PeopleList = 1,
        Chat
    }

    /// <summary>
    /// Replaced as a whole by the constructor, HandleInputChange and OnLoaded; GoPerson indexes
    /// into whichever list is current.
    /// </summary>
    List<Classes.PeopleBuilder.People> PeopleList;
    Classes.PeopleBuilder.People CurrentPerson;
    /// <summary>
    /// Hidden while GoPerson waits for the first reply, and shown again once it arrives.
    /// </summary>
    private bool ShowInput { get; set; }
    /// <summary>
    /// Whether to show wait indicator
    /// </summary>
    public bool ShowWait { get; set; }
    /// <summary>
    /// Question that was asked
    /// </summary>
    public string Question { get; set; }
    ChatAPI ChatApi;
    bool ScrollNeeded { get; set; }
    public string TextSearch { get; set; }
    /// <summary>
    /// A new source is made for each listen session, so the second tap in ListenToggle cancels only
    /// that session.
    /// </summary>
    private CancellationTokenSource CancelListen;
    private readonly ISpeechToText Speech;
    private bool Listening = false;

    [Inject] private Database Db { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IModalService Modal { get; set; }
    [Inject] IJSRuntime JSRuntime { get; set; }

    /// <summary>
    /// The full history is passed to ChatApi with each question, so every reply is built on the
    /// earlier turns.
    /// </summary>
    List<Convo> Conversation { get; set; } = new List<Convo>();
    public Mode DisplayMode { get; set; } = Mode.PeopleList;

    public People()
    {
        Speech = Classes.SpeechToText.Default;
        ChatApi = new ChatAPI();
        ScrollNeeded = true;
        // The "all" filter loads the unfiltered set of personalities.
        PeopleList = PeopleBuilder.GetAvailablePersonalities("all");
    }

    void HandleInputChange(ChangeEventArgs e)
    {
        TextSearch = e.Value.ToString();
        // Re-queries on every input change, so the list always matches the current search text.
        PeopleList = PeopleBuilder.GetAvailablePersonalities(TextSearch);
        StateHasChanged();
    }



    // This method will be called after each component render
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Call the base method to perform any necessary changes
        await base.OnAfterRenderAsync(firstRender);
    }

    private async Task ScrollToBottom()
    {
        // Calls a JavaScript function named scrollToBottom, which must exist in the page; if it
        // does not, InvokeVoidAsync throws a JSException.
        await JSRuntime.InvokeVoidAsync("scrollToBottom");
    }

    private void ClearConversation()
    {
        // Assigns a new list rather than clearing the old one, so any list object handed out
        // earlier keeps its entries.
        Conversation = new List<Convo>();
    }

    public async Task GoPerson(int index)
    {
        // The chat view is rendered before the network call, so it appears at once while the first
        // reply loads.
        DisplayMode = Mode.Chat;
        ShowInput = false;
        StateHasChanged();

        ClearConversation();
        // The index must lie within the current PeopleList, or an ArgumentOutOfRangeException is
        // thrown.
        CurrentPerson = PeopleList[index];
        Question = CurrentPerson.Prompt;
        var isFirstPrompt = true;

        await ScrollToBottom();

        // The person's prompt is flagged as the first prompt and its reply is capped at 50 tokens.
        await Ask(isFirstPrompt, 50);

        ShowInput = true;

        await ScrollToBottom();
    }

    /// <summary>
    /// The checks run in a fixed order: credits or subscription first, then a non-empty Question,
    /// then the network. For example, if Credits is 3, CHAT_COST is 5 and the user has no
    /// subscription, the reward modal opens even when Question is empty.
    /// </summary>
    public async Task Ask(bool isFirstPrompt, int maxTokens)
    {

        if (Globals.Credits >= Globals.CHAT_COST || Globals.IsSubscribed)
        {
            if (!string.IsNullOrEmpty(Question))
            {
                // Passes with full internet access, or whenever any connection profile is
                // cellular.
                if (Connectivity.NetworkAccess == NetworkAccess.Internet || Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular))
                {
                Globals.AdsInterstitials.ShowInterstitialAd();

                // The user turn is added before the request, so the Conversation sent to ChatApi
                // already holds the current question.
                Conversation.Add(new Convo
                {
                    Text = Question,
                    Speaker = Convo.SpeakerEnum.Person,
                IsFirstPrompt = isFirstPrompt
                });

                ShowWait = true;
                StateHasChanged();

                // The question is copied out and then cleared, so the input empties while the
                // reply is awaited.
                var thisQuestion = Question;
                Question = "";
                ScrollNeeded = true;
                string reply;

                try
                {
                    reply = await ChatApi.GetOpenApiGPT3_5(thisQuestion, Conversation, maxTokens);
                }
                catch (Exception ex)
                {
                    // Any failure becomes an apology text, so a machine entry is still added and
                    // the flow goes on.
                    reply = "I am sorry. I couldn't get a reply from the AI becuase of an error. Are you connected to the Internet?";
                }

                Conversation.Add(new Convo
                {
                    Text = reply.Replace("\n", "<br />\n"),
                    Speaker = Convo.SpeakerEnum.Machine,
                    IsFirstPrompt = false
                });

                ShowWait = false;
                ScrollNeeded = true;

                if (!Globals.NeverShowAgain)
                {
                    Random random = new Random();
                    // Random.Next(1, 6) returns 1 to 5, so the rating modal appears on about one
                    // reply in five.
                    if (random.Next(1, 6) == 1)
                    {
                        var options = new ModalOptions()
                        {
                            Position = ModalPosition.BottomCenter,
                            HideCloseButton = true,
                            HideHeader = true,
                            Class = "modal-review",
                            DisableBackgroundCancel = true
                        };

                        Modal.Show<Modals.RateUs>(string.Empty, options);
                    }
                }
                }
                else
                {
                await Toast.Make($"Please check your network connection and try again.", ToastDuration.Short, 14).Show();
                }
            }
            else
            {
            await Toast.Make($"Please write something first", ToastDuration.Short, 14).Show();
            }
        }
        else
        {
        // With too few credits and no subscription, nothing is sent and Question is kept; the
        // reward modal opens instead.
        Globals.IsButtonDisabled = true;
        var options = new ModalOptions()
        {
            Position = ModalPosition.BottomCenter,
            HideCloseButton = true,
            HideHeader = true,
            Class = "modal-reward",
            DisableBackgroundCancel = true
        };
        Modal.Show<RewardPopUp>(String.Empty, options);
        }
        }


    private void Delete(int item)
    {
        // Removes by position; an index outside the list throws.
        Conversation.RemoveAt(item);
        StateHasChanged();
        return;
    }

    /// <summary>
    /// The first tap requests permission and then listens. A tap while a listen is running takes
    /// the else branch and cancels it.
    /// </summary>
    async Task ListenToggle()
    {
        if (!Listening)
        {
            // If Speak button was clicked for the first time, start listening...
            if (await Speech.RequestPermissions())
            {
                CancelListen = new CancellationTokenSource();
                var cancelToken = this.CancelListen.Token;
                // Set while the listen runs, so only a tap during it cancels.
                Listening = true;

                // We really don't need to show this, idea is to show the speech recognition segments that return from Listen Progress...
                Progress<string> recognitionText = new Progress<string>(partialText =>
                {
                    // We really don't need to show this, idea is to show the speech recognition segments that return from Listen Progress...
                    Question = Question + partialText + " ";
                });

                try
                {
                    Question = await Speech.Listen(System.Globalization.CultureInfo.GetCultureInfo("en-us"), recognitionText, cancelToken);
                    Listening = false;
                }
                catch (Exception ex)
                {
                    await Toast.Make(ex.Message, ToastDuration.Short, 14).Show(cancelToken);
                    Listening = false;
                }
            }
            else
            {
                await Toast.Make("Permission denied", ToastDuration.Short, 14).Show();
                Listening = false;
            }
        }
        else
        {
            // Cancels the running Listen call; Listening is cleared here too.
            CancelListen.Cancel();
            Listening = false;
        }
    }

    protected override void OnInitialized()
    {
        if (!Preferences.ContainsKey("name"))
        {
            // NamePopUp receives OnLoaded as its Callback. Background cancel is disabled and there
            // is no close button, so the user must go through the modal.
            ModalParameters parameters = new ModalParameters().Add("Callback", EventCallback.Factory.Create(this, OnLoaded));
            var options = new ModalOptions()
            {
                DisableBackgroundCancel = true,
                Class = "modal-name",
                HideCloseButton = true
            };
            Modal.Show<Modals.NamePopUp>("Please tell me your name", parameters, options);
        }
    }
    void OnLoaded()
    {
        // Reloads the unfiltered list, which drops any search filter in effect.
        PeopleList = PeopleBuilder.GetAvailablePersonalities("all");
    }
}

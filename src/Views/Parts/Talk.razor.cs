/*
 * A voice-driven chat component. ListenQuestion captures speech and adds it as a Person turn.
 * GetReply then fetches a reply capped at 250 tokens, appends it as a Machine turn and reads it
 * aloud with TextToSpeech. The conversation starts with a fixed greeting from the machine. cts and
 * Speaking track the speech in progress; StopSpeaking cancels it. SpeakAnswer then resets the
 * flags and shows an interstitial ad.
 */
using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using Microsoft.AspNetCore.Components;
using DradeBex.Classes;
using DradeBex.Models;
using DradeBex.Views.Modals;
using Blazored.Modal.Services;
using Blazored.Modal;
using Microsoft.Maui.Media;
using Microsoft.JSInterop;

namespace DradeBex.Views.Parts;
public partial class Talk : ComponentBase
{
    [Inject] private Database Db { get; set; }
    [Inject] private NavigationManager Navigation { get; set; }
    [Inject] private IModalService Modal { get; set; }
    [Inject] IJSRuntime JSRuntime { get; set; }

    private CancellationTokenSource CancelListen;
    private readonly ISpeechToText Speech;
    private bool Listening = false;

    /// <summary>
    /// stopSpeaking is the token of cts; a new pair is made for each spoken reply.
    /// </summary>
    CancellationToken stopSpeaking;
    CancellationTokenSource cts;
    /// <summary>
    /// True only while SpeakAnswer awaits SpeakAsync; StopSpeaking acts only when it is set.
    /// </summary>
    private bool Speaking { get; set; } = false;
    ChatAPI ChatApi;
    public string Text { get; set; }
    /// <summary>
    /// Includes the greeting, and is sent to ChatApi in full with every question.
    /// </summary>
    List<Convo> Conversation { get; set; } = new List<Convo>();
    /// <summary>
    /// Set at the start of a listen attempt and cleared on every exit path of that attempt.
    /// </summary>
    bool isButtonClicked = false;
    /// <summary>
    /// True from the arrival of a reply until its speech ends or is cancelled.
    /// </summary>
    bool isSpeaking = false;
    public Talk()
    {
        Speech = Classes.SpeechToText.Default;
        ChatApi = new ChatAPI();

        // Seeding the greeting means Conversation is never empty when the first question is sent.
        Conversation.Add(new Convo
        {
            Text = "Hi! I am your AI friend. What can I do for you?",
            Speaker = Convo.SpeakerEnum.Machine
        });
    }
    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // Call the base method to perform any necessary changes
        await base.OnAfterRenderAsync(firstRender);
    }

    async Task ListenQuestion()
    {
        // The network is checked before credits here; passing needs full internet access or any
        // cellular profile.
        if (Connectivity.NetworkAccess == NetworkAccess.Internet || Connectivity.ConnectionProfiles.Contains(ConnectionProfile.Cellular))
        {
            if (Globals.Credits >= Globals.CHAT_COST || Globals.IsSubscribed)
            {
                isButtonClicked = true;
                if (!Listening)
                {
                    // If Speak button was clicked for the first time, start listening...
                    if (await Speech.RequestPermissions())
                    {
                        CancelListen = new CancellationTokenSource();
                        var cancelToken = this.CancelListen.Token;

                        // We really don't need to show this, idea is to show the speech recognition segments that return from Listen Progress...
                        Progress<string> recognitionText = new Progress<string>(partialText =>
                        {
                            // We really don't need to show this, idea is to show the speech recognition segments that return from Listen Progress...
                            Text = Text + partialText + " ";
                        });
                        try
                        {
                            // The final recognized text replaces the partial segments appended by
                            // the progress callback.
                            Text = await Speech.Listen(System.Globalization.CultureInfo.GetCultureInfo("en-us"), recognitionText, cancelToken);
                            // Listening stays true while the reply is fetched and spoken;
                            // SpeakAnswer clears it. A tap in that window takes the else branch
                            // below.
                            Listening = true;
                            isButtonClicked = false;
                            StateHasChanged();

                            Conversation.Add(new Convo
                            {
                                Text = Text,
                                Speaker = Convo.SpeakerEnum.Person
                            });

                            // Awaited, so ListenQuestion does not return until the reply has been
                            // spoken.
                            await GetReply(Text);
                        }
                        catch (Exception ex)
                        {
                            await Toast.Make(ex.Message, ToastDuration.Short, 14).Show(cancelToken);
                            Listening = false;
                            isButtonClicked = false;
                            StateHasChanged();
                        }
                    }
                    else
                    {
                        await Toast.Make("Permission denied", ToastDuration.Short, 14).Show();
                        Listening = false;
                        isButtonClicked = false;
                        StateHasChanged();
                    }
                }
                else
                {
                    // Reached on a tap while a reply is still pending or being spoken; the user is
                    // told to stop the AI first.
                    await Toast.Make($"Please pause the AI response by clicking on the AI icon to speak.", ToastDuration.Short, 14).Show();
                    CancelListen.Cancel();
                    Listening = true;
                    isButtonClicked = false;
                    StateHasChanged();
                }
            }
            else
            {
            // With too few credits and no subscription, no listening starts and the reward modal
            // opens.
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
        else
        {
        await Toast.Make($"Please check your network connection and try again.", ToastDuration.Short, 14).Show();
        }
    }

    public async Task GetReply(string prompt)
    {


        try
        {
            // The reply overwrites Text, so the field that held the question now holds the answer.
            Text = await ChatApi.GetOpenApiGPT3_5(prompt, Conversation, 250);
        }
        catch (Exception ex)
        {
            // Any failure becomes an apology, which is still added and spoken.
            Text = "I am sorry. I couldn't get a reply from the AI becuase of an error. Are you connected to the Internet?";
        }

        Conversation.Add(new Convo
        {
            Text = Text.Replace("\n", "<br />\n"),
            Speaker = Convo.SpeakerEnum.Machine
        });

        isSpeaking = true;
        StateHasChanged();
        await SpeakAnswer(Text);

    }

    /// <summary>
    /// When idle, it starts speaking and awaits the end; when already speaking, it cancels. Either
    /// way the flags are reset, the view is refreshed and an interstitial ad is shown.
    /// </summary>
    private async Task SpeakAnswer(string reply)
    {
        if (!Speaking)
        {
            cts = new CancellationTokenSource();
            stopSpeaking = cts.Token;
            Speaking = true;
            await TextToSpeech.Default.SpeakAsync(reply, stopSpeaking);
        }
        else
        {
                cts.Cancel();
        }
        isSpeaking = false;
        Listening = false;
        Speaking = false;
        StateHasChanged();
        Globals.AdsInterstitials.ShowInterstitialAd();


    }

    public void StopSpeaking()
    {
        // cts is always set before Speaking becomes true, so the Cancel here has a source to act
        // on.
        if(Speaking)
        {
            cts.Cancel();
            StateHasChanged();
        }
    }

}

/*
 * Draws the top bar with the credit count and a settings button, plus a side menu that opens over
 * an overlay when that button is tapped. The count follows Globals.Credits: it is read on
 * initialization, then refreshed through the CreditsChanged event until the component is disposed.
 * Each menu action first calls ToggleSettings, which closes the menu because it is open whenever
 * its links can be clicked. The action then navigates, tells the parent to show the chat, opens an
 * external page or starts the share sheet. Tapping the credits opens the reward pop-up unless
 * Globals.IsButtonDisabled is already set.
 */
using Blazored.Modal;
using Blazored.Modal.Services;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.ApplicationModel.DataTransfer;
using DradeBex.Classes;
using DradeBex.Models;
using DradeBex.Views.Modals;

namespace DradeBex.Views.Parts;

public class TopBar : ComponentBase, IDisposable
{
    [Inject] Database Db { get; set; }
    [Inject] NavigationManager Navigation { get; set; }
    [Inject] IModalService Modal { get; set; }
    [Inject] IJSRuntime JSRuntime { get; set; }
    private int _credits;

    [Parameter]
    public EventCallback OnDisplayChat { get; set; }

    public bool ShowSettings { get; set; }
    public int SidebarWidth { get; set; }

    /// <summary>
    /// Setting the count re-renders the bar at once, so updates from the event appear without any
    /// other trigger.
    /// </summary>
    public int Credits
    {
        get => _credits;
        set
        {
            _credits = value;
            StateHasChanged();
        }
    }

    /// <summary>
    /// Flips the menu and sets its width to 300 px when open and 0 when closed; the menu markup
    /// itself is drawn only while ShowSettings is true.
    /// </summary>
    public void ToggleSettings()
    {
        ShowSettings = !ShowSettings;
        if (ShowSettings)
        {
            SidebarWidth = 300;
        }
        else
        {
            SidebarWidth = 0;
        }
    }

    /// <summary>
    /// Reads the current count before subscribing, so the bar starts with the right number even if
    /// no change event ever fires.
    /// </summary>
    protected override Task OnInitializedAsync()
    {
        Credits = Globals.Credits;
        Globals.CreditsChanged += Globals_CreditsChanged;
        return base.OnInitializedAsync();
    }
    
    protected override Task OnAfterRenderAsync(bool firstRender)
    {
        return base.OnAfterRenderAsync(firstRender);
    }
    
    private void Globals_CreditsChanged()
    {
        // The change may come from another page's thread, so the count is set on this bar's own.
        InvokeAsync(() => Credits = Globals.Credits);
    }

    // A top bar that is gone no longer follows the credits.
    public void Dispose() => Globals.CreditsChanged -= Globals_CreditsChanged;
    
    /// <summary>
    /// Acts only while IsButtonDisabled is clear, and sets the flag before showing the pop-up, so
    /// repeated taps open a single reward pop-up until the flag is cleared.
    /// </summary>
    void WatchRewardAd()
    {
        if (!Globals.IsButtonDisabled)
        {
            Globals.IsButtonDisabled = true;
            var options = new ModalOptions()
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


    public async Task LoadHome()
    {
        ToggleSettings();
        // The address may already be /home/chat, with another tab shown.
        await OnDisplayChat.InvokeAsync();
        Navigation.NavigateTo("/home/chat");
    }

    /// <summary>
    /// Sets Globals.ChatId to 0 before asking the parent to show the chat, and does not change the
    /// address.
    /// </summary>
    public async Task LoadNewChat()
    {
        ToggleSettings();
        Globals.ChatId = 0;
        await OnDisplayChat.InvokeAsync();
    }

    /// <summary>
    /// Closes the menu and moves to the history page.
    /// </summary>
    public void LoadHistory()
    {
        ToggleSettings();
        Navigation.NavigateTo("/home/history");
    }

    /// <summary>
    /// Closes the menu and opens the app's store listing through the platform launcher.
    /// </summary>
    public void LoadRating()
    {
        ToggleSettings();
        Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.valtevia.aitalk"));
    }
    /// <summary>
    /// Closes the menu and opens the store listing through the platform launcher, the same way as
    /// LoadRating.
    /// </summary>
    public void LoadFeedback()
    {
        ToggleSettings();
        Launcher.OpenAsync(new Uri("https://play.google.com/store/apps/details?id=com.valtevia.aitalk"));
    }
    /// <summary>
    /// Closes the menu and opens the system share sheet with a title and the store link.
    /// </summary>
    public async Task ShareApp()
    {
        ToggleSettings();
        await Share.Default.RequestAsync(new ShareTextRequest
        {
            Title = "Share AI ChatBuddy",
            Uri = "https://play.google.com/store/apps/details?id=com.valtevia.aitalk"
        });
    }

    /// <summary>
    /// The nav bar is always drawn. The overlay and the side menu follow it only while ShowSettings
    /// is true, and clicking the overlay closes both.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "nav");
        builder.AddAttribute(1, "class", "navbar navbar-expand navbar-light bg-light");
        builder.AddAttribute(2, "id", "navbarSupportedContentTop");
        builder.OpenElement(3, "div");
        builder.AddAttribute(4, "class", "container");
        builder.AddAttribute(5, "style", "background-color: #1a9689");
        builder.OpenElement(6, "div");
        builder.AddAttribute(7, "class", "collapse navbar-collapse");
        builder.AddAttribute(8, "id", "navbarSupportedContent");

        builder.OpenElement(9, "ul");
        builder.AddAttribute(10, "class", "navbar-nav mr-auto");
        builder.OpenElement(11, "li");
        builder.AddAttribute(12, "class", "nav-item credit-area");
        builder.AddAttribute(13, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, WatchRewardAd));
        builder.OpenElement(14, "a");
        builder.AddAttribute(15, "class", "nav-link  d-inline-block");
        builder.AddMarkupContent(16, "<img src=\"/images/coin-stack.png\" class=\"credit-img\" width=\"25\" alt=\"image\">");
        builder.OpenElement(17, "span");
        builder.AddAttribute(18, "class", "credit-btn");
        // Shows the cached Credits value, which the CreditsChanged handler keeps in step with
        // Globals.
        builder.AddContent(19, Credits);
        builder.CloseElement();
        builder.CloseElement(); // a
        builder.AddMarkupContent(20, "\r\n                    ");
        builder.AddMarkupContent(21, "<span class=\"plus-img\"><img src=\"/images/plus.png\" style=\"width:15px;margin-left:-8px;\" alt=\"image\"></span>");
        builder.CloseElement(); // li
        builder.CloseElement(); // ul
        builder.AddMarkupContent(22, "\r\n\r\n            \r\n            ");
        builder.AddMarkupContent(23, "<span class=\"navbar-brand mx-auto app-name\">AI ChatBuddy</span>\r\n\r\n            ");

        builder.OpenElement(24, "ul");
        builder.AddAttribute(25, "class", "navbar-nav ml-auto");
        builder.OpenElement(26, "li");
        builder.AddAttribute(27, "class", "nav-item");
        builder.AddAttribute(28, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSettings));
        builder.AddMarkupContent(29, "<a class=\"nav-link\"><img src=\"/images/SettingWhite.png\" width=\"25\" alt=\"image\"></a>");
        builder.CloseElement(); // li
        builder.CloseElement(); // ul

        builder.CloseElement();
        builder.CloseElement();
        builder.CloseElement(); // nav

        if (ShowSettings)
        {
            builder.OpenElement(30, "div");
            builder.AddAttribute(31, "class", "overlay bg-effect");
            builder.AddAttribute(32, "id", "overlayId");
            builder.AddAttribute(33, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ToggleSettings));
            builder.CloseElement();

            builder.OpenElement(34, "div");
            builder.AddAttribute(35, "class", "sidenav");
            // The width comes from SidebarWidth, which ToggleSettings sets to 300 when it opens
            // the menu.
            builder.AddAttribute(36, "style", "width:" + SidebarWidth + "px");
            builder.AddMarkupContent(37, "<div class=\"text-center sidebar-icon-con\"><img src=\"/images/icon-1.png\" class=\"mb-2\" alt=\"image\"><h3 class=\"text-white mb-2\">Ai ChatBuddy</h3></div>\r\n        ");

            builder.OpenElement(38, "div");
            builder.AddAttribute(39, "class", "sideLink mt-3");
            builder.AddAttribute(40, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadHome));
            builder.AddMarkupContent(41, "<img src=\"/images/home.png\" width=\"20\" class=\"me-2\" alt=\"image\">Home");
            builder.CloseElement();
            builder.AddMarkupContent(42, "\r\n        ");

            builder.OpenElement(43, "div");
            builder.AddAttribute(44, "class", "sideLink");
            builder.AddAttribute(45, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadNewChat));
            builder.AddMarkupContent(46, "<img src=\"/images/new-chat.png\" width=\"20\" class=\"me-2\" alt=\"image\">New Chat");
            builder.CloseElement();
            builder.AddMarkupContent(47, "\r\n        ");

            builder.OpenElement(48, "div");
            builder.AddAttribute(49, "class", "sideLink");
            builder.AddAttribute(50, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadHistory));
            builder.AddMarkupContent(51, "<img src=\"/images/history.png\" width=\"20\" class=\"me-2\" alt=\"image\">History");
            builder.CloseElement();
            builder.AddMarkupContent(52, "\r\n        ");

            builder.OpenElement(53, "div");
            builder.AddAttribute(54, "class", "sideLink");
            builder.AddAttribute(55, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, ShareApp));
            builder.AddMarkupContent(56, "<img src=\"/images/share-1.png\" width=\"20\" class=\"me-2\" alt=\"image\">Share Application");
            builder.CloseElement();
            builder.AddMarkupContent(57, "\r\n        ");

            builder.OpenElement(58, "div");
            builder.AddAttribute(59, "class", "sideLink");
            builder.AddAttribute(60, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadRating));
            builder.AddMarkupContent(61, "<img src=\"/images/rating.png\" width=\"20\" class=\"me-2\" alt=\"image\">Rate Us");
            builder.CloseElement();
            builder.AddMarkupContent(62, "\r\n        ");

            builder.OpenElement(63, "div");
            builder.AddAttribute(64, "class", "sideLink");
            builder.AddAttribute(65, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, LoadFeedback));
            builder.AddMarkupContent(66, "<img src=\"/images/feedback.png\" width=\"20\" class=\"me-2 \" alt=\"image\">Send Feedback");
            builder.CloseElement();

            builder.CloseElement(); // sidenav
        }
    }
}

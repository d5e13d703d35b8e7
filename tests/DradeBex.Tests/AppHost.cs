using Bunit;
using DradeBex.Classes;
using DradeBex.Models;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Plugin.MauiMTAdmob;
using System.Reflection;
using Xunit;

namespace DradeBex.Tests;

/// <summary>
/// The app as a host starts it, by default on a new install (a fresh app data folder): the app's own start,
/// and Main rendered at a path. It keeps what the app writes to the console, where toasts go.
/// </summary>
internal sealed class AppHost : IDisposable
{
    private readonly StringWriter console = new();
    private readonly TextWriter originalConsole = System.Console.Out;

    public BunitContext Context { get; } = new();
    public IRenderedComponent<Main> Main { get; }

    public AppHost(string path, bool rateUsAllowed = false, bool newInstall = true)
    {
        if (newInstall)
        {
            TestRun.NewInstall();
        }
        // A new run of the app: the ad service holds no reward handler of an earlier run, no button is held disabled.
        typeof(MauiMTAdmobImplementation).GetField(nameof(MauiMTAdmobImplementation.OnUserEarnedReward), BindingFlags.Instance | BindingFlags.NonPublic)
            .SetValue(CrossMauiMTAdmob.Current, null);
        Globals.IsButtonDisabled = false;
        System.Console.SetOut(console);
        Context.JSInterop.Mode = JSRuntimeMode.Loose;
        MauiProgram.Start(Context.Services);
        Globals.NeverShowAgain = !rateUsAllowed;
        Globals.ChatId = 0;
        Main = Context.Render<Main>();
        Navigate(path);
    }

    public Database Db => Context.Services.GetRequiredService<Database>();

    public string Output => console.ToString();

    public NavigationManager Navigation => Context.Services.GetRequiredService<NavigationManager>();

    public void Navigate(string path) => Main.InvokeAsync(() => Navigation.NavigateTo(path)).Wait();

    /// <summary>Waits until the app has done what it was doing, so the next tap is handled at once.</summary>
    public void Idle() => Main.InvokeAsync(() => { }).Wait();

    /// <summary>Types into the box and sends it, as the form's Enter does.</summary>
    public void Send(string boxSelector, string text)
    {
        Main.Find(boxSelector).Change(text);
        Main.Find(boxSelector).Closest("form").Submit();
        Idle();
    }

    /// <summary>Sends text from the box, then waits for the replies to reach count.</summary>
    public void Ask(string boxSelector, string text, int replies, string replySelector = ".ai-bubble")
    {
        Send(boxSelector, text);
        WaitForReplies(replies, replySelector);
    }

    /// <summary>Opens the side menu and taps one of its entries.</summary>
    public void Menu(string entry)
    {
        Main.Find(".navbar-nav.ml-auto li").Click();
        Main.FindAll(".sideLink").Single(l => l.TextContent.Contains(entry)).Click();
    }

    /// <summary>Waits until count replies (AI bubbles, or others) show and none is pending, the spinner hidden.</summary>
    public void WaitForReplies(int count, string replySelector = ".ai-bubble")
    {
        Main.WaitForAssertion(() =>
        {
            Assert.Equal(count, Main.FindAll(replySelector).Count);
            Assert.True(Main.Find(".spinner").HasAttribute("hidden"));
        }, TimeSpan.FromSeconds(5));
        Idle();
    }

    public string[] Bubbles(string speakerClass) => Main.FindAll("." + speakerClass + " .bubble-text").Select(b => b.TextContent).ToArray();

    public void Dispose()
    {
        Context.Dispose();
        System.Console.SetOut(originalConsole);
    }
}

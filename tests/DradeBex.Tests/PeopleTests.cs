/*
 * Drives the people tab: the name popup on a first visit, the search box, and starting a chat with
 * a personality, whose prompt is sent without a user bubble. GiveName types into the name field
 * and clicks Save, which each test does before using the list.
 */
using Bunit;
using DradeBex.Classes;
using Xunit;

namespace DradeBex.Tests;

public class PeopleTests
{
    private static void GiveName(AppHost app, string name)
    {
        app.Main.Find(".name-int").Change(name);
        app.Main.FindAll("button").Single(b => b.TextContent == "Save").Click();
    }

    [Fact]
    public void TheFirstVisitAsksForANameThatThenStandsInEveryPrompt()
    {
        using var app = new AppHost("/home/people");
        // A blank name is refused with a toast, and the popup stays open.
        GiveName(app, "  ");
        Assert.Contains("[toast] Please enter your name", app.Output);
        Assert.NotNull(app.Main.Find(".modal-name"));

        GiveName(app, "Zoe");
        Assert.Empty(app.Main.FindAll(".modal-name"));
        Assert.Equal("Zoe", Globals.Name);

        app.Main.Find(".search-int").Input("zoe");
        // The saved name appears in every prompt, so searching for it matches all 15
        // personalities.
        Assert.Equal(15, app.Main.FindAll(".people-sec").Count);

        app.Navigate("/home/chat");
        // Leaving and coming back shows no popup once a name is stored.
        app.Navigate("/home/people");
        Assert.Empty(app.Main.FindAll(".modal-name"));
    }

    [Fact]
    public void SearchFiltersByNameAndPrompt()
    {
        using var app = new AppHost("/home/people");
        GiveName(app, "Zoe");

        app.Main.Find(".search-int").Input("jazz");
        Assert.Equal(new[] { "Carl" }, app.Main.FindAll(".people-sec h4").Select(h => h.TextContent));
        app.Main.Find(".search-int").Input("ELEANOR");
        Assert.Equal(new[] { "Eleanor" }, app.Main.FindAll(".people-sec h4").Select(h => h.TextContent));
    }

    [Fact]
    public void StartChatSendsThePromptHiddenShowsTheGreetingAndChatsOn()
    {
        using var app = new AppHost("/home/people");
        GiveName(app, "Zoe");
        app.Main.FindAll(".people-sec").Single(p => p.TextContent.Contains("Carl")).QuerySelector("button").Click();

        app.WaitForReplies(1);
        // The hidden prompt is message 1 and its reply is the first bubble; no user bubble appears
        // for it.
        Assert.StartsWith("Messages received: 1. You said: Act as a genius musician named Carl.", app.Bubbles("ai-bubble")[0]);
        Assert.Empty(app.Bubbles("me-bubble"));

        app.Ask("#question", "Do you like Miles Davis?", 2);
        // Prompt, greeting and question make three messages, and the two replies cost 2 of the 15
        // credits, leaving 13.
        Assert.Equal("Messages received: 3. You said: Do you like Miles Davis?", app.Bubbles("ai-bubble")[1]);
        Assert.Equal(13, Globals.Credits);

        // Deleting the greeting's bubble leaves the later reply and the question.
        app.Main.FindAll(".ai-bubble li")[0].Click();
        Assert.Equal(new[] { "Messages received: 3. You said: Do you like Miles Davis?" }, app.Bubbles("ai-bubble"));
        Assert.Equal(new[] { "Do you like Miles Davis?" }, app.Bubbles("me-bubble"));
    }
}

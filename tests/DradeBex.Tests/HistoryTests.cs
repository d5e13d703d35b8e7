/*
 * Drives the history page and the history strip on the chat tab. It covers listing chats by their
 * first question, reopening one, deleting one and following See All. Pages are reloaded by
 * navigating away and back, so each one reflects the state just changed.
 */
using Bunit;
using DradeBex.Classes;
using Xunit;

namespace DradeBex.Tests;

public class HistoryTests
{
    [Fact]
    public void HistoryListsChatsReopensOneAndDeletesOne()
    {
        using var app = new AppHost("/home/chat");
        app.Ask("#question", "First question", 1);
        // New Chat starts a second chat, so the count passed to Ask restarts at 1.
        app.Menu("New Chat");
        app.Ask("#question", "Second question", 1);

        app.Menu("History");
        Assert.EndsWith("/home/history", app.Navigation.Uri);
        // Each chat is listed by its first question, with its first reply as the description.
        Assert.Equal(new[] { "First question", "Second question" }, app.Main.FindAll(".msg-title-h").Select(t => t.TextContent));
        Assert.Equal("Messages received: 1. You said: First question", app.Main.FindAll(".history-des")[0].TextContent);

        // Clicking a description reopens that chat on the chat tab, showing only its own messages.
        app.Main.FindAll(".history-des")[0].Click();
        Assert.EndsWith("/home/chat", app.Navigation.Uri);
        Assert.Equal(new[] { "First question" }, app.Bubbles("me-bubble"));

        app.Navigate("/home/history");
        var firstChat = app.Db.ChatManager.GetIdByTopicName("chat_1");
        // The first dropdown item deletes the first chat and its messages, and the page stays on
        // history.
        app.Main.FindAll(".dropdown-item")[0].Click();
        Assert.EndsWith("/home/history", app.Navigation.Uri);
        Assert.Equal(new[] { "Second question" }, app.Main.FindAll(".msg-title-h").Select(t => t.TextContent));
        Assert.Equal(new[] { "chat_2" }, app.Db.ChatManager.GetAll().Select(c => c.Topic));
        Assert.Empty(app.Db.ConvoManager.GetConversationbyChatId(firstChat));

        // The deleted chat was the open one, so the next question starts a new chat.
        app.Navigate("/home/chat");
        app.Ask("#question", "After the delete", 1);
        app.Navigate("/home/history");
        Assert.Equal(new[] { "Second question", "After the delete" }, app.Main.FindAll(".msg-title-h").Select(t => t.TextContent));
    }

    [Fact]
    public void TheChatTabsHistoryStripReopensAChatAndSeesAll()
    {
        using var app = new AppHost("/home/chat");
        app.Ask("#question", "Remember me", 1);
        // ChatId is cleared, and the chat tab is reloaded by way of history, before each use of
        // the strip.
        Globals.ChatId = 0;
        app.Navigate("/home/history");
        app.Navigate("/home/chat");

        app.Main.Find(".history-msg").Click();
        Assert.Equal(new[] { "Remember me" }, app.Bubbles("me-bubble"));

        Globals.ChatId = 0;
        app.Navigate("/home/history");
        app.Navigate("/home/chat");
        // See All leads to the full history page.
        app.Main.FindAll("div").Single(d => d.TextContent == "See All").Click();
        Assert.EndsWith("/home/history", app.Navigation.Uri);
    }
}

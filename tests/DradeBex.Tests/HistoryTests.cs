using Bunit;
using DradeBex.Classes;
using Xunit;

namespace DradeBex.Tests;

public class HistoryTests
{
    private static void Ask(AppHost app, string question, int replies)
    {
        app.Send("#question", question);
        app.WaitForReplies(replies);
    }

    private static void Menu(AppHost app, string entry)
    {
        app.Main.Find(".navbar-nav.ml-auto li").Click();
        app.Main.FindAll(".sideLink").Single(l => l.TextContent.Contains(entry)).Click();
    }

    [Fact]
    public void HistoryListsChatsReopensOneAndDeletesOne()
    {
        using var app = new AppHost("/home/chat");
        Ask(app, "First question", 1);
        Menu(app, "New Chat");
        Ask(app, "Second question", 1);

        Menu(app, "History");
        Assert.EndsWith("/home/history", app.Navigation.Uri);
        Assert.Equal(new[] { "First question", "Second question" }, app.Main.FindAll(".msg-title-h").Select(t => t.TextContent));
        Assert.Equal("Messages received: 1. You said: First question", app.Main.FindAll(".history-des")[0].TextContent);

        app.Main.FindAll(".history-des")[0].Click();
        Assert.EndsWith("/home/chat", app.Navigation.Uri);
        Assert.Equal(new[] { "First question" }, app.Bubbles("me-bubble"));

        app.Navigate("/home/history");
        var firstChat = app.Db.ChatManager.GetIdByTopicName("chat_1");
        app.Main.FindAll(".dropdown-item")[0].Click();
        Assert.EndsWith("/home/history", app.Navigation.Uri);
        Assert.Equal(new[] { "Second question" }, app.Main.FindAll(".msg-title-h").Select(t => t.TextContent));
        Assert.Equal(new[] { "chat_2" }, app.Db.ChatManager.GetAll().Select(c => c.Topic));
        Assert.Empty(app.Db.ConvoManager.GetConversationbyChatId(firstChat));
    }

    [Fact]
    public void TheChatTabsHistoryStripReopensAChatAndSeesAll()
    {
        using var app = new AppHost("/home/chat");
        Ask(app, "Remember me", 1);
        Globals.ChatId = 0;
        app.Navigate("/home/history");
        app.Navigate("/home/chat");

        app.Main.Find(".history-msg").Click();
        Assert.Equal(new[] { "Remember me" }, app.Bubbles("me-bubble"));

        Globals.ChatId = 0;
        app.Navigate("/home/history");
        app.Navigate("/home/chat");
        app.Main.FindAll("div").Single(d => d.TextContent == "See All").Click();
        Assert.EndsWith("/home/history", app.Navigation.Uri);
    }
}

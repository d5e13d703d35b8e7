/*
 * Checks the top bar through an AppHost opened at /home/chat: the credit count, the side menu
 * opening and closing, Home going to the chat tab, and New Chat making the next question start a
 * second chat.
 */
using Bunit;
using DradeBex.Classes;
using Xunit;

namespace DradeBex.Tests;

public class TopBarTests
{
    [Fact]
    public void CreditCountFollowsEveryChange()
    {
        using var app = new AppHost("/home/chat");
        Globals.Credits = 7;
        // WaitForAssertion retries until the credit button has re-rendered with the new value.
        app.Main.WaitForAssertion(() => Assert.Equal("7", app.Main.Find(".credit-btn").TextContent));
    }

    [Fact]
    public void SideMenuOpensClosesAndHomeGoesToTheChatTab()
    {
        // The Talk tab is tapped, so the address stays /home/chat.
        using var app = new AppHost("/home/chat");
        app.Main.FindAll(".top-sec li")[2].Click();
        app.Main.Find(".navbar-nav.ml-auto li").Click();
        Assert.NotNull(app.Main.Find(".sidenav"));
        // Tapping the overlay closes the side menu.
        app.Main.Find(".overlay").Click();
        Assert.Empty(app.Main.FindAll(".sidenav"));

        app.Menu("Home");
        Assert.EndsWith("/home/chat", app.Navigation.Uri);
        Assert.Equal("selected", app.Main.FindAll(".top-sec li")[0].ClassName);
        Assert.NotNull(app.Main.Find("#question"));
        Assert.Empty(app.Main.FindAll(".sidenav"));
    }

    [Fact]
    public void NewChatMakesTheNextQuestionStartTheNextChat()
    {
        using var app = new AppHost("/home/chat");
        app.Ask("#question", "In the first chat", 1);

        app.Menu("New Chat");
        // New Chat clears the current chat id to 0 until the next question creates a chat.
        Assert.Equal(0, Globals.ChatId);
        Assert.Empty(app.Main.FindAll(".bubble"));
        Assert.NotNull(app.Main.Find(".history-sec"));
        app.Ask("#question", "In the second chat", 1);
        Assert.Equal(new[] { "In the second chat" }, app.Bubbles("me-bubble"));

        var second = app.Db.ChatManager.GetIdByTopicName("chat_2");
        Assert.Equal(second, Globals.ChatId);
        // The second chat holds only its own two rows, so nothing from the first chat was added to
        // it.
        Assert.Equal(2, app.Db.ConvoManager.GetConversationbyChatId(second).Count);
    }
}

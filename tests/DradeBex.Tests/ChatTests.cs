/*
 * Renders the chat tab through AppHost and checks the bubbles, the credit counter and the rows
 * stored through ChatManager and ConvoManager. The count passed to Ask is the number of replies
 * the page should show afterwards. Each reply states how many messages the server received. A
 * fresh host starts at 15 credits.
 */
using Bunit;
using DradeBex.Classes;
using DradeBex.Models;
using Xunit;

namespace DradeBex.Tests;

public class ChatTests
{
    [Fact]
    public void QuestionsGetRepliesInOneChatAndCostACreditEach()
    {
        using var app = new AppHost("/home/chat");
        Assert.Equal("15", app.Main.Find(".credit-btn").TextContent);

        app.Ask("#question", "What is the capital of France?", 1);
        Assert.Equal(new[] { "me-bubble", "ai-bubble" }, app.Main.FindAll(".bubble").Select(b => b.ClassList[1]));
        // The first question is sent on its own, so the reply reports one message.
        Assert.Equal("Messages received: 1. You said: What is the capital of France?", app.Bubbles("ai-bubble")[0]);
        Assert.Equal("14", app.Main.Find(".credit-btn").TextContent);

        app.Ask("#question", "And of Spain?", 2);
        // The second question goes out with the first question and its reply, three messages in
        // all, and the balance drops from 14 to 13.
        Assert.Equal("Messages received: 3. You said: And of Spain?", app.Bubbles("ai-bubble")[1]);
        Assert.Equal("13", app.Main.Find(".credit-btn").TextContent);

        var chat = Assert.Single(app.Db.ChatManager.GetAll());
        Assert.Equal("chat_1", chat.Topic);
        // One chat holds both questions and both replies, four rows in all.
        Assert.Equal(4, app.Db.ConvoManager.GetConversationbyChatId(chat.Id).Count);
    }

    [Fact]
    public void SuggestionFillsTheBoxAndAnEmptyQuestionIsRefused()
    {
        using var app = new AppHost("/home/chat");
        // Clicking a suggestion card only fills the box; nothing is sent.
        app.Main.FindAll(".msg-sec").Single(s => s.TextContent.Contains("quantum")).Click();
        Assert.Equal("Explain the basics of quantum physics.", app.Main.Find("#question").GetAttribute("value"));

        app.Send("#question", "");
        Assert.Contains("[toast] Please write something first", app.Output);
        Assert.Empty(app.Db.ConvoManager.GetAllConversation());
        // An empty question is refused before any message is saved or any credit is taken.
        Assert.Equal(15, Globals.Credits);
    }

    [Fact]
    public void DeletingABubbleDeletesItsMessage()
    {
        using var app = new AppHost("/home/chat");
        app.Ask("#question", "Keep this question", 1);

        // The AI bubble's delete button removes only that reply's row; the question stays stored.
        app.Main.Find(".ai-bubble li").Click();
        Assert.Empty(app.Bubbles("ai-bubble"));
        var left = Assert.Single(app.Db.ConvoManager.GetAllConversation());
        Assert.Equal("Keep this question", left.Text);
    }

    [Fact]
    public void WithoutCreditsTheRewardPopupOpensAndNothingIsSent()
    {
        using var app = new AppHost("/home/chat");
        // With zero credits, sending opens the reward popup instead.
        Globals.Credits = 0;

        app.Send("#question", "Anything");
        app.Main.Find(".blazored-modal.modal-reward");
        Assert.Empty(app.Db.ConvoManager.GetAllConversation());
        Assert.Equal("0", app.Main.Find(".credit-btn").TextContent);
    }

    [Fact]
    public void ANewChatIsNumberedOneMoreThanTheLastChat()
    {
        using var app = new AppHost("/home/chat");
        // A chat already numbered 7 makes the next new chat chat_8, and Globals.ChatId then points
        // at it.
        app.Db.ChatManager.Insert(new ChatManager.Chat { Topic = "chat_7" });

        app.Ask("#question", "Start again", 1);
        Assert.Equal(new[] { "chat_7", "chat_8" }, app.Db.ChatManager.GetAll().Select(c => c.Topic));
        Assert.Equal(app.Db.ChatManager.GetIdByTopicName("chat_8"), Globals.ChatId);
    }
}

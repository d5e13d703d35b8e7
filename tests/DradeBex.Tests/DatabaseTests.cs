/*
 * Runs the Database's ChatManager and ConvoManager on a fresh install for every test, since xUnit
 * creates a new class instance per test. It checks topic uniqueness, lookups by chat and deletion
 * by id.
 */
using DradeBex.Models;
using SQLite;
using Xunit;

namespace DradeBex.Tests;

public class DatabaseTests
{
    private readonly Database db;

    public DatabaseTests()
    {
        TestRun.NewInstall();
        db = new Database();
    }

    [Fact]
    public void TopicIsUniqueAndFindsItsChat()
    {
        var chat = new ChatManager.Chat { Topic = "chat_1" };
        // Insert returns the number of rows added and fills in the chat's Id.
        Assert.Equal(1, db.ChatManager.Insert(chat));
        Assert.Equal(chat.Id, db.ChatManager.GetIdByTopicName("chat_1"));
        // A second chat with the same topic throws, leaving one row.
        Assert.Throws<SQLiteException>(() => db.ChatManager.Insert(new ChatManager.Chat { Topic = "chat_1" }));
        Assert.Single(db.ChatManager.GetAll());
    }

    [Fact]
    public void MessagesAreFoundByTheirChatAndDeletedByTheirId()
    {
        var first = new ConvoManager.Convo { ChatId = 1, Text = "question", Speaker = ConvoManager.SpeakerEnum.Person };
        var reply = new ConvoManager.Convo { ChatId = 1, Text = "reply", Speaker = ConvoManager.SpeakerEnum.Machine };
        db.ConvoManager.InsertConversation(first);
        db.ConvoManager.InsertConversation(reply);
        // A message in another chat must not appear in chat 1's list.
        db.ConvoManager.InsertConversation(new ConvoManager.Convo { ChatId = 2, Text = "elsewhere" });

        // Messages come back in insertion order, and an unknown chat gives an empty list rather
        // than null.
        Assert.Equal(new[] { "question", "reply" }, db.ConvoManager.GetConversationbyChatId(1).Select(c => c.Text));
        Assert.Empty(db.ConvoManager.GetConversationbyChatId(3));

        // Delete takes the row read back by id and reports success; afterwards the same lookup
        // returns null.
        Assert.True(db.ConvoManager.DeleteConversation(db.ConvoManager.GetConversationById(first.Id)));
        Assert.Null(db.ConvoManager.GetConversationById(first.Id));
        Assert.Equal("reply", Assert.Single(db.ConvoManager.GetConversationbyChatId(1)).Text);
    }
}

/*
 * Drives the task page of an AppHost opened at /home/task and checks four things: the category
 * filter, a task that asks questions and then sends its built prompt hidden from the chat, a task
 * that sends its prompt at once, and the reward popup when credits are zero. Each test disposes
 * its host through using.
 */
using Bunit;
using DradeBex.Classes;
using Xunit;

namespace DradeBex.Tests;

public class TasksTests
{
    [Fact]
    public void TheCategoryRowFiltersTheTasks()
    {
        using var app = new AppHost("/home/task");
        // Clicks the category entry whose trimmed text matches and counts the task headings left;
        // Single throws if no entry or more than one entry matches.
        int Shown(string category)
        {
            app.Main.FindAll(".top-link li").Single(li => li.TextContent.Trim() == category).Click();
            return app.Main.FindAll(".taskHead").Count;
        }

        // All shows 26, which is the sum of the other rows: 0 + 13 + 6 + 5 + 2.
        Assert.Equal(26, Shown("All"));
        Assert.Equal(0, Shown("Social"));
        Assert.Equal(13, Shown("Work"));
        Assert.Equal(6, Shown("Fun"));
        Assert.Equal(5, Shown("Education"));
        Assert.Equal(2, Shown("Health"));
        // The filter is still on Health here, and the names are sorted so their order on the page
        // doesn't matter.
        Assert.Equal(new[] { "Nutritionist", "Personal Trainer" }, app.Main.FindAll(".taskHead").Select(t => t.TextContent).Order());
    }

    [Fact]
    public void ATaskAsksItsQuestionsThenSendsItsPromptHiddenThenChatsFreely()
    {
        using var app = new AppHost("/home/task");
        app.Main.FindAll(".row.my-2").Single(r => r.TextContent.Contains("Create a secure password")).Click();
        Assert.Equal(new[] { "What should be length of the password?" }, app.Bubbles("ai-bubble"));

        // Each answer's number is one more than the last, from 2 to 4, as each question is
        // followed by the next question and the third answer by the reply.
        app.Ask("#input", "16", 2);
        app.Ask("#input", "yes", 3);
        app.Ask("#input", "no", 4);
        // Only the three answers show as user bubbles; the prompt built from them shows no bubble.
        Assert.Equal(new[] { "16", "yes", "no" }, app.Bubbles("me-bubble"));
        Assert.Equal("Messages received: 3. You said: Generate a unique password with the following specifications. Length: 16. Has lowercase characters: yes. Has special characters: no",
            app.Bubbles("ai-bubble")[3]);
        Assert.Equal(14, Globals.Credits);

        app.Ask("#input", "Make it longer", 5);
        // After the prompt, free text is sent as it is, while the received count stays at 3.
        Assert.Equal("Messages received: 3. You said: Make it longer", app.Bubbles("ai-bubble")[4]);

        app.Send("#input", "");
        // An empty send gives a toast and adds no bubble.
        Assert.Contains("[toast] Please input something!", app.Output);

        app.Main.FindAll(".ai-bubble li")[1].Click();
        Assert.Equal(new[] { "What should be length of the password?", "Do you want special characters?" }, app.Bubbles("ai-bubble").Take(2));

        // Done again, the task asks afresh and fills its prompt with the new answers only.
        app.Main.FindAll(".row.my-2").Single(r => r.TextContent.Contains("Create a secure password")).Click();
        app.Ask("#input", "8", 2);
        app.Ask("#input", "no", 3);
        app.Ask("#input", "yes", 4);
        // The new answers replace the earlier ones in the prompt.
        Assert.EndsWith("Length: 8. Has lowercase characters: no. Has special characters: yes", app.Bubbles("ai-bubble")[3]);
    }

    [Fact]
    public void ATaskWithoutQuestionsSendsItsPromptAtOnceAndShowsOnlyTheReply()
    {
        using var app = new AppHost("/home/task");
        app.Main.FindAll(".row.my-2").Single(r => r.TextContent.Contains("Personal Trainer")).Click();

        app.WaitForReplies(1);
        Assert.StartsWith("Messages received: 1. You said: I want you to act as my personal trainer", app.Bubbles("ai-bubble")[0]);
        // With no questions, nothing is shown from the user's side.
        Assert.Empty(app.Bubbles("me-bubble"));

        // Left at its first question, a task doesn't take the next task's prompt as its answer.
        app.Main.FindAll(".row.my-2").Single(r => r.TextContent.Contains("Create a secure password")).Click();
        app.Main.FindAll(".row.my-2").Single(r => r.TextContent.Contains("Nutritionist")).Click();
        app.WaitForReplies(1);
        Assert.StartsWith("Messages received: 1. You said: I want you to act as a nutritionist", app.Bubbles("ai-bubble")[0]);
    }

    [Fact]
    public void WithoutCreditsTheRewardPopupOpens()
    {
        using var app = new AppHost("/home/task");
        Globals.Credits = 0;
        app.Main.FindAll(".row.my-2").Single(r => r.TextContent.Contains("Personal Trainer")).Click();

        // Find throws if the modal isn't rendered, so this line is the check.
        app.Main.Find(".blazored-modal.modal-reward");
        Assert.Empty(app.Main.FindAll(".bubble"));
    }
}

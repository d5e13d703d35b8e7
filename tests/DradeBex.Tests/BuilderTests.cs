/*
 * Calls TaskBuilder and PeopleBuilder directly, with no page rendered. It checks how a task fills
 * its prompt from answers and how personalities are listed and searched.
 */
using DradeBex.Classes;
using Xunit;

namespace DradeBex.Tests;

public class BuilderTests
{
    [Fact]
    public void GeneratePromptFillsEachInputInOrderAndLeavesTheRest()
    {
        // Answers fill the {input} placeholders in order. With two of three answers the third
        // placeholder stays literal, and a fourth answer has no placeholder to fill.
        var task = TaskBuilder.GetAvailableTasks("work").Single(t => t.TaskName == "Create a secure password");
        task.Answers.Add("12");
        task.Answers.Add("yes");
        Assert.Equal("Generate a unique password with the following specifications. Length: 12. Has lowercase characters: yes. Has special characters: {input}",
            task.GeneratePrompt());

        task.Answers.Add("no");
        task.Answers.Add("ignored");
        Assert.EndsWith("Length: 12. Has lowercase characters: yes. Has special characters: no", task.GeneratePrompt());
    }

    [Fact]
    public void PeopleAreAllOrFoundByNameOrPromptWithTheUsersName()
    {
        // The install is reset first, so the Name set next is the one every prompt takes.
        TestRun.NewInstall();
        Globals.Name = "Quentin";

        var all = PeopleBuilder.GetAvailablePersonalities();
        // All 15 personalities come back when no search text is given, each prompt carrying the
        // saved name.
        Assert.Equal(15, all.Count);
        Assert.All(all, p => Assert.Contains("Quentin", p.Prompt));

        Assert.Equal(new[] { "Harold" }, PeopleBuilder.GetAvailablePersonalities("harold").Select(p => p.PeopleName));
        // Search ignores case and also matches prompt text: searching for jazz finds a personality
        // whose name doesn't contain it.
        Assert.Equal(new[] { "Carl" }, PeopleBuilder.GetAvailablePersonalities("JAZZ").Select(p => p.PeopleName));
        Assert.Empty(PeopleBuilder.GetAvailablePersonalities("Young Athlete"));
    }
}

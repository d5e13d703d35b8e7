/*
 * Feeds speech recognition from a text file, one line per tap. It checks the talk tab's spoken
 * reply and button states, and the mic buttons of the other tabs. StartWithSpeechAt writes the
 * lines to a new file, points SPEECH_INPUT at it and installs SpeechToTextImplementation as the
 * default before the host starts. Spoken replies and stopped speech appear as [speech] lines in
 * the host output.
 */
using Bunit;
using DradeBex.Classes;
using DradeBex.Platforms;
using Xunit;

namespace DradeBex.Tests;

public class TalkTests
{
    private static AppHost StartWithSpeech(params string[] lines) => StartWithSpeechAt("/home/talk", lines);

    private static AppHost StartWithSpeechAt(string path, params string[] lines)
    {
        // A random file name keeps each test's lines apart in the shared folder.
        var file = Path.Combine(TestRun.Folder, Guid.NewGuid().ToString("N") + ".txt");
        File.WriteAllLines(file, lines);
        Environment.SetEnvironmentVariable("SPEECH_INPUT", file);
        SpeechToText.SetDefault(new SpeechToTextImplementation());
        return new AppHost(path);
    }

    [Fact]
    public void TheMicHearsALineAndTheReplyIsShownAndSpoken()
    {
        using var app = StartWithSpeech("What is the weather like on Mars");
        app.Main.Find(".mic-con-btn").Click();

        // The heard line is sent, shown in the message area and spoken, and credits go from 15 to
        // 14.
        app.Main.WaitForAssertion(() => Assert.Contains("[speech] Messages received: 2. You said: What is the weather like on Mars", app.Output), TimeSpan.FromSeconds(5));
        Assert.Equal("Messages received: 2. You said: What is the weather like on Mars", app.Main.Find(".msg-con").TextContent.Trim());
        // Once speaking ends, the AI button loses its ai-icon class.
        app.Main.WaitForAssertion(() => Assert.DoesNotContain("ai-icon", app.Main.Find(".ai-con-btn").ClassName), TimeSpan.FromSeconds(5));
        Assert.Equal(14, Globals.Credits);
    }

    [Fact]
    public void TappingTheAIWhileItSpeaksStopsTheSpeech()
    {
        // A long line keeps the reply speaking long enough for the AI button to be tapped
        // mid-speech.
        using var app = StartWithSpeech("Tell me a story about a brave little toaster who went on a long journey across the sea");
        app.Main.Find(".mic-con-btn").Click();
        app.Main.WaitForAssertion(() => Assert.Contains("ai-icon", app.Main.Find(".ai-con-btn").ClassName), TimeSpan.FromSeconds(10));

        app.Main.Find(".ai-con-btn").Click();
        // A tap while speaking stops the speech and clears the speaking state.
        app.Main.WaitForAssertion(() => Assert.Contains("[speech] stopped", app.Output));
        Assert.DoesNotContain("ai-icon", app.Main.Find(".ai-con-btn").ClassName);
    }

    [Fact]
    public void WithNothingToHearTheErrorIsToastedAndTheMicIsFreeAgain()
    {
        // With no lines, the tap hears nothing and shows a toast. The mic button then drops its
        // listening icon, so it can be tapped again.
        using var app = StartWithSpeech();
        app.Main.Find(".mic-con-btn").Click();
        app.Main.WaitForAssertion(() => Assert.Contains("[toast] Nothing was heard. Please try again.", app.Output));
        Assert.DoesNotContain("mic-icon", app.Main.Find(".mic-con-btn").ClassName);

        // Rewriting the same file gives the next tap a line to hear.
        File.WriteAllLines(Environment.GetEnvironmentVariable("SPEECH_INPUT"), new[] { "Now I speak" });
        app.Main.Find(".mic-con-btn").Click();
        app.Main.WaitForAssertion(() => Assert.Contains("[speech] Messages received: 2. You said: Now I speak", app.Output), TimeSpan.FromSeconds(5));
    }

    [Fact]
    public void TheMicOfEachQuestionBoxPutsWhatWasHeardIntoItAtEachTap()
    {
        // Lines are read in order, so they follow the visiting order below: two each for chat,
        // tasks, people and art.
        using var app = StartWithSpeechAt("/home/chat", "Heard in chat", "Heard again in chat", "Heard in tasks", "Heard again in tasks", "Heard in people", "Heard again in people", "Heard in art", "Heard again in art");
        // Taps the mic twice and waits each time for the heard line to replace the box's value.
        void HearTwice(string mic, string box, string where)
        {
            foreach (var heard in new[] { "Heard in " + where, "Heard again in " + where })
            {
                app.Main.Find(mic).Click();
                app.Main.WaitForAssertion(() => Assert.Equal(heard, app.Main.Find(box).GetAttribute("value")), TimeSpan.FromSeconds(5));
            }
        }
        HearTwice(".mic-btn", "#question", "chat");

        app.Navigate("/home/task");
        // A task has to be opened before its input box and listen button exist.
        app.Main.FindAll(".row.my-2").Single(r => r.TextContent.Contains("Create a secure password")).Click();
        HearTwice("#btnListen", "#input", "tasks");

        app.Navigate("/home/people");
        // The people tab needs a saved name before its question box can be used.
        app.Main.Find(".name-int").Change("Zoe");
        app.Main.FindAll("button").Single(b => b.TextContent == "Save").Click();
        HearTwice(".mic-btn", "#question", "people");

        app.Navigate("/home/art");
        HearTwice(".mic-btn", "#question", "art");
    }
}

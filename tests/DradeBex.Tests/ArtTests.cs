/*
 * Drives the art tab through AppHost by typing descriptions into the question box and clicking the
 * buttons under each picture. It then checks the chat layout, the credit balance, the files
 * written to the user's Documents and Downloads folders, and the toast, share and error lines in
 * the host output. Credits are set through Globals before a question, so each test decides whether
 * the reward popup appears. One test redirects OPENAI_BASE_URL and restores it in a finally block,
 * because later tests read that variable.
 */
using Bunit;
using DradeBex.Classes;
using Xunit;

namespace DradeBex.Tests;

public class ArtTests
{
    /// <summary>
    /// The folder where saved pictures are searched for. The download test also expects its copy's
    /// file name to exist here.
    /// </summary>
    private static string Documents => Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);

    [Fact]
    public void DescriptionsAreDrawnSavedAndShownUnderTheUsersBubble()
    {
        using var app = new AppHost("/home/art");
        // Index 4 of the top tab list is the art tab, since the start page's four cards cover
        // indexes 0 to 3.
        Assert.Equal("selected", app.Main.FindAll(".top-sec li")[4].ClassName);
        // 30 credits pays for both pictures below. The balance ends at 10, so each picture costs
        // 10 here.
        Globals.Credits = 30;

        app.Ask("#question", "A red fox in the snow", 1, ".image-msg-sec");
        app.Ask("#question", "A blue whale at night", 2, ".image-msg-sec");

        Assert.Equal(new[] { "A red fox in the snow", "A blue whale at night" }, app.Bubbles("me-bubble"));
        // The expected order is one AI bubble first, then each description bubble followed
        // directly by its picture section.
        Assert.Equal(new[] { "bubble ai-bubble", "bubble me-bubble", "image-msg-sec", "bubble me-bubble", "image-msg-sec" },
            app.Main.FindAll(".bubble, .image-msg-sec").Select(b => b.ClassName));
        var sources = app.Main.FindAll(".image-msg-content img").Select(i => i.GetAttribute("src")).ToList();
        Assert.All(sources, src => Assert.StartsWith(TestRun.AiServerUrl + "/images/", src));
        // Two descriptions must produce two different image URLs.
        Assert.NotEqual(sources[0], sources[1]);
        Assert.Equal(10, Globals.Credits);
        // Takes the newest image_*.png by write time, because the folder can already hold pictures
        // from earlier runs.
        var saved = Directory.GetFiles(Documents, "image_*.png").OrderBy(File.GetLastWriteTime).Last();
        // Reads the file's leading bytes, so a file that only has a png name would fail.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(saved).Take(4));
    }

    [Fact]
    public void AnEmptyDescriptionToastsAndUnderTenCreditsTheRewardPopupOpens()
    {
        using var app = new AppHost("/home/art");
        app.Send("#question", "");
        Assert.Contains("[toast] Please write something first", app.Output);

        // 9 is one short of a picture's cost of 10, so the popup opens instead of a request being
        // sent.
        Globals.Credits = 9;
        app.Send("#question", "A castle");
        app.Main.Find(".blazored-modal.modal-reward");
        // No bubble and an unchanged balance show the description was refused before anything was
        // sent or charged.
        Assert.Empty(app.Bubbles("me-bubble"));
        Assert.Equal(9, Globals.Credits);
    }

    [Fact]
    public void AServerErrorIsShownInTheChat()
    {
        using var app = new AppHost("/home/art");
        // Points the AI calls at an address where the request fails, so the app's error text has
        // to appear as a reply.
        Environment.SetEnvironmentVariable("OPENAI_BASE_URL", "http://127.0.0.1:9");
        try
        {
            app.Send("#question", "A castle");
            app.Main.WaitForAssertion(() => Assert.StartsWith("An error occurred.", app.Bubbles("ai-bubble").Last()), TimeSpan.FromSeconds(5));
            // The starting 15 credits stay untouched when the request fails.
            Assert.Equal(15, Globals.Credits);
        }
        finally
        {
            Environment.SetEnvironmentVariable("OPENAI_BASE_URL", TestRun.AiServerUrl);
        }
    }

    [Fact]
    public void ThePictureDownloadsOnceSharesAndDeletes()
    {
        using var app = new AppHost("/home/art");
        app.Ask("#question", "A lighthouse", 1, ".image-msg-sec");
        // Download is expected to copy into the Downloads folder under the user profile, and that
        // folder must then hold just the one file.
        var downloads = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Downloads");

        app.Main.FindAll(".image_button li").Single(li => li.TextContent.Contains("Download")).Click();
        app.Main.WaitForAssertion(() => Assert.Contains("[toast] Image downloaded successfully into your downloads folder.", app.Output));
        var copy = Assert.Single(Directory.GetFiles(downloads));
        // The downloaded copy keeps the name of the picture saved in Documents.
        Assert.True(File.Exists(Path.Combine(Documents, Path.GetFileName(copy))));

        // A second Download of the same picture is refused with a toast and still leaves only one
        // file.
        app.Main.FindAll(".image_button li").Single(li => li.TextContent.Contains("Download")).Click();
        app.Main.WaitForAssertion(() => Assert.Contains("[toast] Image already downloaded", app.Output));
        Assert.Single(Directory.GetFiles(downloads));

        app.Main.FindAll(".image_button li").Single(li => li.TextContent.Contains("Share")).Click();
        // Share hands over the Documents path of the picture, not the Downloads copy.
        app.Main.WaitForAssertion(() => Assert.Contains("[share] Share text file: " + Path.Combine(Documents, Path.GetFileName(copy)), app.Output));

        // Delete removes the picture section but keeps the description bubble above it.
        app.Main.FindAll(".image-msg-sec .image_button li").Single(li => li.TextContent.Contains("Delete")).Click();
        Assert.Empty(app.Main.FindAll(".image-msg-sec"));
        Assert.Single(app.Bubbles("me-bubble"));
    }
}

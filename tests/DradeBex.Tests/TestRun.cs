using System.Runtime.CompilerServices;
using Xunit;

// Globals, Preferences and the stand-ins are static: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DradeBex.Tests;

/// <summary>
/// Points the home folder at a temporary one for the whole run (each test gives the app data
/// folder one of its own inside it, through XDG_DATA_HOME), and starts
/// the AI stand-in on a loopback port, where OPENAI_BASE_URL points the app.
/// </summary>
internal static class TestRun
{
    public static string Folder { get; } = Directory.CreateTempSubdirectory("dradebex-tests-").FullName;

    public static string AiServerUrl { get; private set; }

    /// <summary>Gives the app an empty data folder of its own, as on a new install.</summary>
    public static void NewInstall() =>
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, Guid.NewGuid().ToString("N")));

    [ModuleInitializer]
    internal static void Start()
    {
        Environment.SetEnvironmentVariable("HOME", Path.Combine(Folder, "home"));
        // As on a phone, the documents folder, where pictures are saved, exists.
        Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);

        var server = AiServer.AiServerApp.Build(new[] { "--urls", "http://127.0.0.1:0", "--Logging:LogLevel:Default=Warning" });
        server.StartAsync().GetAwaiter().GetResult();
        AiServerUrl = server.Urls.First();
        Environment.SetEnvironmentVariable("OPENAI_BASE_URL", AiServerUrl);
    }
}

using System.Runtime.CompilerServices;
using Xunit;

// Globals, Preferences and the stand-ins are static: the test classes run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DradeBex.Tests;

/// <summary>Points the app data folder and the home folder at temporary ones for the whole run.</summary>
internal static class TestRun
{
    public static string Folder { get; } = Directory.CreateTempSubdirectory("dradebex-tests-").FullName;

    [ModuleInitializer]
    internal static void Start()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(Folder, "data"));
        Environment.SetEnvironmentVariable("HOME", Path.Combine(Folder, "home"));
    }
}

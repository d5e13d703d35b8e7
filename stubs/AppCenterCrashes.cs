// Stand-in for Microsoft.AppCenter.Crashes (crash reporting, not served here): the error goes to standard error.
namespace Microsoft.AppCenter.Crashes;

public static class Crashes
{
    public static void TrackError(Exception exception)
    {
        Console.Error.WriteLine($"[crash report] {exception}");
    }
}

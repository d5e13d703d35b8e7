// Stand-in for the phone's side of Microsoft.Maui Essentials (the served package throws on every device call here).
// Preferences persist for real in a file under FileSystem.AppDataDirectory, the user's local application data
// folder (XDG_DATA_HOME moves it). The rest stands in for the device: the network is up, permissions are granted,
// speech, launches and shares are written to the console.
using System.Text.Json;

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        public static string AppDataDirectory =>
            Directory.CreateDirectory(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create)).FullName;
    }

    public static class Preferences
    {
        private static readonly object Gate = new();

        private static string FilePath => Path.Combine(FileSystem.AppDataDirectory, "preferences.json");

        private static Dictionary<string, string> Load() => File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static bool ContainsKey(string key)
        {
            lock (Gate) return Load().ContainsKey(key);
        }

        public static string Get(string key, string defaultValue) => Read(key, defaultValue, text => text);
        public static int Get(string key, int defaultValue) => Read(key, defaultValue, int.Parse);
        public static bool Get(string key, bool defaultValue) => Read(key, defaultValue, bool.Parse);
        public static DateTime Get(string key, DateTime defaultValue) => Read(key, defaultValue, text => DateTime.FromBinary(long.Parse(text)));

        public static void Set(string key, string value) => Write(key, value);
        public static void Set(string key, int value) => Write(key, value.ToString());
        public static void Set(string key, bool value) => Write(key, value.ToString());
        public static void Set(string key, DateTime value) => Write(key, value.ToBinary().ToString());

        private static T Read<T>(string key, T defaultValue, Func<string, T> parse)
        {
            lock (Gate) return Load().TryGetValue(key, out var text) ? parse(text) : defaultValue;
        }

        private static void Write(string key, string value)
        {
            lock (Gate)
            {
                var values = Load();
                values[key] = value;
                File.WriteAllText(FilePath, JsonSerializer.Serialize(values));
            }
        }
    }
}

namespace Microsoft.Maui.Networking
{
    public enum NetworkAccess
    {
        Internet
    }

    public enum ConnectionProfile
    {
        Cellular,
        WiFi
    }

    public class ConnectivityImplementation
    {
        public NetworkAccess NetworkAccess => NetworkAccess.Internet;
        /// <summary>
        /// The stub always reports a single WiFi profile, while MAUI's Connectivity reports the
        /// profiles that are actually active.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles => new[] { ConnectionProfile.WiFi };
    }

    public static class Connectivity
    {
        public static ConnectivityImplementation Current { get; } = new();
        public static NetworkAccess NetworkAccess => Current.NetworkAccess;
        public static IEnumerable<ConnectionProfile> ConnectionProfiles => Current.ConnectionProfiles;
    }
}

namespace Microsoft.Maui.Media
{
    public class TextToSpeechImplementation
    {
        /// <summary>"Speaks" for a tenth of a second a word; a cancelled speech ends early without an error.</summary>
        public async Task SpeakAsync(string text, CancellationToken cancelToken = default)
        {
            Console.WriteLine($"[speech] {text}");
            var words = text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
            try
            {
                await Task.Delay(TimeSpan.FromMilliseconds(100 * words), cancelToken);
            }
            catch (TaskCanceledException)
            {
                Console.WriteLine("[speech] stopped");
            }
        }
    }

    public static class TextToSpeech
    {
        public static TextToSpeechImplementation Default { get; } = new();
    }
}

namespace Microsoft.Maui.Devices
{
    public readonly record struct DevicePlatform(string Name)
    {
        public static DevicePlatform Android { get; } = new("Android");
    }

    public static class DeviceInfo
    {
        /// <summary>
        /// The platform is fixed as Android here, while MAUI's DeviceInfo reports the platform the
        /// app is running on.
        /// </summary>
        public static DevicePlatform Platform => DevicePlatform.Android;
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public enum PermissionStatus
    {
        Granted
    }

    public static class Permissions
    {
        public class Microphone
        {
        }

        public class StorageRead
        {
        }

        public class StorageWrite
        {
        }

        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() => Task.FromResult(PermissionStatus.Granted);
        public static Task<PermissionStatus> RequestAsync<TPermission>() => Task.FromResult(PermissionStatus.Granted);
        public static bool ShouldShowRationale<TPermission>() => false;
    }

    public static class Launcher
    {
        public static Task<bool> OpenAsync(Uri uri)
        {
            Console.WriteLine($"[launch] {uri}");
            // The stub reports success without opening anything, while MAUI's Launcher opens the
            // URI in an app that handles it.
            return Task.FromResult(true);
        }
    }

    public static class Platform
    {
        /// <summary>
        /// This is a new, empty Activity, not the activity that is running as in MAUI.
        /// </summary>
        public static global::Android.App.Activity CurrentActivity { get; } = new();
    }
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public class ShareFile
    {
        public ShareFile(string fullPath) => FullPath = fullPath;
        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public class ShareTextRequest
    {
        public string Title { get; set; }
        public string Uri { get; set; }
    }

    public class ShareImplementation
    {
        public Task RequestAsync(ShareTextRequest request)
        {
            Console.WriteLine($"[share] {request.Title}: {request.Uri}");
            return Task.CompletedTask;
        }

        public Task RequestAsync(ShareFileRequest request)
        {
            Console.WriteLine($"[share] {request.Title}: {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }

    public static class Share
    {
        public static ShareImplementation Default { get; } = new();
    }
}

// Stand-in for the Android, AndroidX and Java calls the app makes (the phone itself): resource ids need no update,
// permissions are granted, and the public Downloads folder is a folder in the home directory.
namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        public static void UpdateIdValues()
        {
        }
    }
}

namespace Android.App
{
    public class Activity
    {
    }
}

namespace Android.Content.PM
{
    public enum Permission
    {
        Granted = 0
    }
}

namespace Android
{
    public static class Manifest
    {
        public static class Permission
        {
            public const string ReadExternalStorage = "android.permission.READ_EXTERNAL_STORAGE";
        }
    }
}

namespace Android.OS
{
    public static class Environment
    {
        public static string DirectoryDownloads => "Downloads";

        public static Java.IO.File GetExternalStoragePublicDirectory(string type)
        {
            var home = System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile);
            return new Java.IO.File(System.IO.Directory.CreateDirectory(System.IO.Path.Combine(home, type)).FullName);
        }
    }
}

namespace AndroidX.Core.Content
{
    public static class ContextCompat
    {
        public static Android.Content.PM.Permission CheckSelfPermission(Android.App.Activity context, string permission)
            => Android.Content.PM.Permission.Granted;
    }
}

namespace AndroidX.Core.App
{
    public static class ActivityCompat
    {
        public static bool ShouldShowRequestPermissionRationale(Android.App.Activity activity, string permission) => false;
    }
}

namespace Java.IO
{
    public class File
    {
        private readonly string path;

        public File(string path) => this.path = path;

        public override string ToString() => path;
    }
}

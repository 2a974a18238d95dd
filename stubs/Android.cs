// Stand-in for Android (Mono.Android): the device, for a run without a phone. Only the members
// the app calls. External storage is the folder in EXTERNAL_STORAGE (a folder "sdcard" in the
// user's home when unset); the device honestly reports itself as a generic device, an unsigned
// package, no stored settings but the Android ID, one built-in display.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Content.PM;

namespace Android.App
{
    public class Application
    {
        public static Context Context { get; } = new Context();
    }

    public class ActivityManager
    {
        public static ActivityManager FromContext(Context context) => new ActivityManager();

        /// <summary>
        /// This lists every process on the host machine; on real Android an ordinary app is given
        /// only its own processes.
        /// </summary>
        public IList<RunningAppProcessInfo> RunningAppProcesses =>
            System.Diagnostics.Process.GetProcesses()
                .Select(process => new RunningAppProcessInfo { ProcessName = process.ProcessName }).ToList();

        public class RunningAppProcessInfo
        {
            public string ProcessName { get; set; }
        }
    }
}

namespace Android.Content
{
    public class Context
    {
        public const string DisplayService = "display";
        /// <summary>
        /// This is a fixed name here; on Android it is the app's own package name from its
        /// manifest.
        /// </summary>
        public string PackageName => "mediaelement";
        public Context ApplicationContext => this;
        public ContentResolver ContentResolver { get; } = new ContentResolver();
        public PackageManager PackageManager { get; } = new PackageManager();

        public object GetSystemService(string name) =>
            name == DisplayService ? new Android.Hardware.Display.DisplayManager() : null;

        /// <summary>
        /// The type argument is ignored here; on Android a non-null type gives that named subfolder
        /// of the files folder.
        /// </summary>
        public Java.IO.File[] GetExternalFilesDirs(string type)
        {
            var files = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                "Android", "data", PackageName, "files");
            System.IO.Directory.CreateDirectory(files);
            return new[] { new Java.IO.File(files) };
        }
    }

    public class ContentResolver
    {
    }
}

namespace Android.Content.PM
{
    public enum PackageInfoFlags
    {
        Signatures = 64
    }

    public class PackageManager
    {
        // The package is not signed, so it has no signatures.
        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) =>
            new PackageInfo { Signatures = new Signature[0] };
    }

    public class PackageInfo
    {
        public Signature[] Signatures { get; set; }
    }

    // No Signature is ever made: the package is not signed.
    public class Signature
    {
        public byte[] ToByteArray() => throw new NotSupportedException("The package is not signed.");
    }
}

namespace Android.Hardware.Display
{
    public class DisplayManager
    {
        public Android.Views.Display[] GetDisplays() => new[] { new Android.Views.Display() };
    }
}

namespace Android.Views
{
    public class Display
    {
    }
}

namespace Android.OS
{
    public static class Build
    {
        public static string Fingerprint => "generic";
        public static string Model => "generic";
        public static string Manufacturer => "unknown";
        public static string Brand => "generic";
        public static string Device => "generic";
        public static string Product => "generic";
        public static string Tags => null;
    }

    public static class Environment
    {
        public static Java.IO.File ExternalStorageDirectory
        {
            get
            {
                var path = System.Environment.GetEnvironmentVariable("EXTERNAL_STORAGE");
                if (string.IsNullOrEmpty(path))
                    path = System.IO.Path.Combine(
                        System.Environment.GetFolderPath(System.Environment.SpecialFolder.UserProfile), "sdcard");
                System.IO.Directory.CreateDirectory(path);
                return new Java.IO.File(path);
            }
        }

        /// <summary>
        /// These are fixed answers here; on Android both depend on the device's actual storage.
        /// </summary>
        public static bool InvokeIsExternalStorageRemovable(Java.IO.File path) => false;

        public static bool InvokeIsExternalStorageEmulated(Java.IO.File path) => true;
    }
}

namespace Android.Provider
{
    public static class Settings
    {
        public static class Secure
        {
            public const string AndroidId = "android_id";

            // The Android ID is made on first read and kept in the storage folder.
            public static string GetString(ContentResolver resolver, string name)
            {
                if (name != AndroidId)
                    return null;
                var file = System.IO.Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath,
                    ".android_id");
                if (!System.IO.File.Exists(file))
                    System.IO.File.WriteAllText(file,
                        Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(8)).ToLowerInvariant());
                return System.IO.File.ReadAllText(file);
            }

            // Nothing else is stored, so every setting gives its default.
            public static int GetInt(ContentResolver resolver, string name, int def) => def;
        }

        public static class Global
        {
            public const string DevelopmentSettingsEnabled = "development_settings_enabled";
        }
    }
}

namespace Java.IO
{
    public class File
    {
        public File(string path)
        {
            Path = path;
        }

        public string Path { get; }
        public string AbsolutePath => System.IO.Path.GetFullPath(Path);
    }
}

/*
 * Gathers facts about the device and app from Android APIs for callers to check. These are
 * identity values, signs of a rooted device, an emulator or an extra display, and the app's
 * external storage folder. Every method is static and reads platform state through
 * Application.Context or a passed Context. No state is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Hardware.Display;
using Android.OS;
using Android.Provider;
using System.Security.Cryptography;
using System.IO;

namespace MediaElement
{
    public class Helper
    {
        public static string IDkey = "<ID_KEY>";
        public static string Signature_Hash(Context context)
        {
            // Only the first signature is hashed, because the loop returns during its first pass.
            // Each SHA-1 byte becomes two uppercase hex digits, for example 0x0A becomes "0A",
            // giving 40 characters. The method returns an empty string when no signatures are
            // listed.
            foreach (Signature signature in context.PackageManager.GetPackageInfo(context.PackageName, PackageInfoFlags.Signatures).Signatures)
            {
                using (SHA1Managed sha1Managed = new SHA1Managed())
                {
                    byte[] bytes = sha1Managed.ComputeHash(signature.ToByteArray());
                    StringBuilder stringBuilder = new StringBuilder(bytes.Length * 2);
                    foreach (byte num in bytes)
                        stringBuilder.Append(num.ToString("X2"));
                    return stringBuilder.ToString();
                }
            }
            return "";
        }

        public static string GetIMEI()
        {
            // Returns the Settings.Secure ANDROID_ID value, not a telephony IMEI.
            return Settings.Secure.GetString(Application.Context.ContentResolver, Settings.Secure.AndroidId);
        }
        public static bool IsMirror()
        {
            DisplayManager displayManager = (DisplayManager)Application.Context.GetSystemService(Context.DisplayService);
            // The built-in screen counts as one display, so a count above one means another
            // display, such as a cast or virtual one, is attached.
            return displayManager.GetDisplays().Length > 1;
        }
        public static bool IsRoot()
        {
            // The method stops at the first positive check. It looks for su under these folders,
            // then on every PATH directory, then for a process named like supersu or superuser,
            // then for test-keys in the build tags.
            List<string> locations = new List<string>
            {
                "/data/local", "/data/local/bin", "/data/local/xbin", "/data/local/xbin/", "/data/local/bin/",
                "/magisk/.core/bin/", "/sbin", "/sbin/", "/system/bin/",
                "/system/xbin/", "/su/bin/", "/su/xbin/", "/system/app/Superuser.apk",
                "/sbin/su", "/sbin/su/", "/system/bin/su", "/system/bin/su/", "/system/bin",
                "/system/bin/.ext/", "/system/bin/failsafe", "/system/bin/failsafe/",
                "/system/bin/failsafe/su", "/data/local/su", "/su/bin/su", "/su/",
                "/system/sd/xbin", "/system/sd/xbin/", "/system/bin/failsafe/", "/data/local/",
                "/system/su", "/system/bin/.ext/.su", "/system/usr/we-need-root/su-backup", "/system/su/",
                "/system/bin/.ext/.su/", "/system/usr/we-need-root/su-backup/", "/system/usr/we-need-root/",
                "/system/xbin", "/system/xbin/", "/system/xbin/mu", "/system/xbin/su", "/system/xbin/su/",
                "/data/local/xbin/su", "/data/local/bin/su", "/system/sd/xbin/su"
            };

            foreach (string location in locations)
            {
                // Combine appends su even to entries that already end in su, so /system/xbin/su is
                // checked as /system/xbin/su/su.
                string path = Path.Combine(location, "su");
                if (File.Exists(path)) return true;
            }

            var paths = System.Environment.GetEnvironmentVariable("PATH");
            // If PATH is unset, GetEnvironmentVariable returns null and this Split throws.
            string[] pathArr = paths.Split(':');
            foreach (var path in pathArr)
            {
                var bin = Path.Combine(path, "su");
                if (File.Exists(bin)) return true;
            }

            var runningProcesses =
                ActivityManager.FromContext(Application.Context).RunningAppProcesses;
            foreach (var process in runningProcesses)
            {
                if (process.ProcessName.Contains("supersu"))
                    return true;
                if (process.ProcessName.Contains("superuser"))
                    return true;
            }

            // Check Build.TAGS
            if (Build.Tags != null && Build.Tags.Contains("test-keys")) return true;

            return false;
        }
        public static bool IsEmulator()
        {
            // True if any single hint matches. Fingerprint, Model, Manufacturer and Brand must be
            // non-null or a NullReferenceException is thrown.
            return Build.Fingerprint.StartsWith("generic")
                || Build.Fingerprint.StartsWith("unknown")
                || Build.Model.Contains("google_sdk")
                || Build.Model.Contains("Emulator")
                || Build.Model.Contains("Android SDK built for x86")
                || Build.Manufacturer.Contains("Genymotion")
                || (Build.Brand.StartsWith("generic") && Build.Device.StartsWith("generic"))
                || "google_sdk".Equals(Build.Product);
        }
        public static string GetBaseFolderPath(bool getSDPath)
        {
            string path = "";
            Java.IO.File[] externalMediaDirs = Application.Context.GetExternalFilesDirs(null);
            foreach (Java.IO.File directory in externalMediaDirs)
            {
                bool IsRemovable = Android.OS.Environment.InvokeIsExternalStorageRemovable(directory);
                bool IsEmulated = Android.OS.Environment.InvokeIsExternalStorageEmulated(directory);
                // Every directory is examined, and the last match wins. With true, a removable,
                // non-emulated volume such as an SD card is chosen. With false, the emulated
                // primary storage is chosen.
                if ((getSDPath && (IsRemovable && !IsEmulated)) || (!getSDPath && (!IsRemovable && IsEmulated))) path = directory.Path;
            }
            // Stays an empty string when nothing matches, for example when an SD path is asked for
            // on a device without a removable volume.
            return path;
        }
    }
}

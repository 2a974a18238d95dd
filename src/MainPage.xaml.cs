/*
 * A Xamarin.Forms page that plays encrypted media files through LibVLC and overlays a moving
 * marquee showing part of the device IMEI. When the page appears, it queues device checks that
 * show an alert and then kill the process. A file chosen from the toolbar has its path normalised
 * and must end in ".ded". Playvideo then looks in a comma-separated license file for an entry
 * matching the IMEI, decrypts the whole file into memory with that entry's key, and plays it in a
 * new MediaPlayerElement. Playing, Paused and EndReached share TimerEnable and TimerRunning to
 * start and stop the three-second marquee timer and to toggle the navigation bar.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Android;
using Android.App;
using Android.Content;
using Android.Provider;
using currentApp;
using LibVLCSharp.Forms.Shared;
using LibVLCSharp.Shared;
using Plugin.FilePicker;
using Plugin.FilePicker.Abstractions;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VideoMarqueeOption = LibVLCSharp.Shared.VideoMarqueeOption;

namespace MediaElement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : ContentPage
    {
        /// <summary>
        /// Static and replaced on every successful Playvideo, so every handler here acts on the
        /// most recently created element rather than the one found in XAML.
        /// </summary>
        public static MediaPlayerElement VideoView1;
        private readonly LibVLC LibVLC;
        /// <summary>
        /// Created in DoOneTime and used by the marquee timer, so DoOneTime must run before the
        /// Playing event fires.
        /// </summary>
        private Random Generator;
        /// <summary>
        /// TimerEnable asks the marquee timer to keep going, while TimerRunning records that a
        /// timer is active so Playing never starts a second one.
        /// </summary>
        private bool TimerEnable;
        private bool TimerRunning;
        /// <summary>
        /// Kept so the stream behind the current media outlives the call that built it, and can be
        /// disposed when the next file replaces it.
        /// </summary>
        private StreamMediaInput Input;
        private readonly Button folderbtn;

        public MainPage()
        {
            InitializeComponent();
            // Since .Net Core 3.0, LibVLCSharp initialization is needed.
            Core.Initialize();
            // Build the LibVLC instance 
            LibVLC = new LibVLC();
            // Each new MainPage overwrites this static field with its own XAML element named
            // "video".
            VideoView1 = this.FindByName<MediaPlayerElement>("video");
            folderbtn = this.FindByName<Button>("folder");
        }

        private async void OnAppearing(object sender, EventArgs e)
        {
            try
            {
                // The checks are posted back to the main thread from a new thread, so they run
                // after this handler returns, and the try/catch covers only creating and starting
                // the thread.
                Thread thread = new Thread(() =>
                {
                    MainThread.BeginInvokeOnMainThread(async () =>
                    {
                        // The checks run in this order: emulator, signature, developer options,
                        // root. Each one awaits its alert before killing the process, so the first
                        // failing check is the only one the user sees.
                        if (Helper.IsEmulator())
                        {
                            await DisplayAlert("Error", "Can't run in emulation. Please retry in real android device.",
                                "OK");
                            Process.GetCurrentProcess().Kill();
                        }

                        var context = Android.App.Application.Context;
                        var resolver = context.ApplicationContext.ContentResolver;

                        var signature = Helper.Signature_Hash(context);
                        // The comparison is exact and case-sensitive after trimming whitespace.
                        if (!(signature.Trim() == "E424EC7FA0CA50059C68B0F25AF8FFC2A7399E6C"))
                        {
                            await DisplayAlert("Error", "App corrupted. Please Download it From Google Play Store.",
                                "OK");
                            Process.GetCurrentProcess().Kill();
                        }

                        // GetInt returns the default 0 when the setting is absent, so a device
                        // without it passes.
                        if (Settings.Secure.GetInt(resolver, Settings.Global.DevelopmentSettingsEnabled, 0) == 1)
                        {
                            //debug enabled
                            await DisplayAlert("Error",
                                "Can't run when developer options are enabled. Please turn it off.", "OK");
                            Process.GetCurrentProcess().Kill();
                        }

                        if (Helper.IsRoot())
                        {
                            await DisplayAlert("Error", "Can't run in rooted device. Please unroot and retry.", "OK");
                            Process.GetCurrentProcess().Kill();
                        }
                    });
                });
                thread.Start();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error while starting app", ex.Message, "Ok");
            }
        }


        /// <summary>
        /// enable=true shows the navigation bar and makes the marquee timer stop on its next tick,
        /// while false hides the bar and lets the timer continue. TimerEnable is also set
        /// synchronously so the timer start queued by Playing already sees it.
        /// </summary>
        private void SetNav(bool enable)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                NavigationPage.SetHasNavigationBar(this, enable);
                TimerEnable = !enable;
            });
            TimerEnable = !enable;
        }


        void Playing(object sender, EventArgs e)
        {
            // Player events may arrive off the UI thread, so visibility changes are posted to the
            // main thread.
            Device.BeginInvokeOnMainThread(() =>
            {
                folderbtn.IsVisible = false;
                VideoView1.IsVisible = true;
                stack1.IsVisible = true;
            });

            SetNav(false);
            Device.BeginInvokeOnMainThread(() =>
            {
                // Prevents a second timer when Playing fires again, for example on resume, while
                // the first timer is still alive.
                if (TimerRunning) return;
                TimerRunning = true;
                Device.StartTimer(TimeSpan.FromMilliseconds(3000), () =>
                {
                    // Bounds extend past the element. For a width of 1080 the maxX is 1980, and
                    // Next picks an X from 0 to 1979. The fallback to 10 applies only when the
                    // width is below -900.
                    var maxX = Convert.ToInt32(VideoView1.Width + 900.0);
                    var maxY = Convert.ToInt32(VideoView1.Height + 600.0);
                    VideoView1.MediaPlayer.SetMarqueeInt(VideoMarqueeOption.X,
                        Generator.Next(0, maxX < 0 ? 10 : maxX));
                    VideoView1.MediaPlayer.SetMarqueeInt(VideoMarqueeOption.Y,
                        Generator.Next(0, maxY < 0 ? 10 : maxY));

                    // The assignment yields TimerEnable. When it is false, the timer stops and
                    // TimerRunning clears, so a later Playing can start a fresh timer.
                    return TimerRunning = TimerEnable;
                });
            });
            
        }

        /// <summary>
        /// Reverses the visibility set by Playing and stops the marquee timer through SetNav.
        /// </summary>
        private void EndReached(object sender, EventArgs e)
        {
            SetNav(true);
            Device.BeginInvokeOnMainThread(() =>
            {
                folderbtn.IsVisible = true;
                VideoView1.IsVisible = false;
                stack1.IsVisible = false;
            });
        }

        /// <summary>
        /// Only restores the navigation bar and stops the timer, leaving the video visible.
        /// Resuming raises Playing again, which restarts the timer.
        /// </summary>
        private void Paused(object sender, EventArgs e)
        {
            SetNav(true);
        }

        public void StopPlayer()
        {
            // MediaPlayer may not exist yet before the first playback.
            if (VideoView1.MediaPlayer != null)
            {
                if (VideoView1.MediaPlayer.IsPlaying)
                {
                    VideoView1.MediaPlayer.Stop();
                }
            }
        }

        private void VideoView_SizeChanged(object sender, EventArgs e)
        {
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // The aspect ratio string is built from the element's current size, for example
                // 1080 by 600 gives "1080:600".
                VideoView1.MediaPlayer.AspectRatio = VideoView1.Width.ToString() + ":" +
                                                     VideoView1.Height.ToString();
            });
        }

        /// <summary>
        /// Runs once per newly created player: it sets the marquee text, size, red colour and
        /// opacity, and attaches the three playback handlers to that player. Substring(0, 6) throws
        /// if the IMEI has fewer than six characters, and Playvideo's per-entry catch receives that
        /// exception.
        /// </summary>
        void DoOneTime()
        {
            VideoView1.MediaPlayer.SetMarqueeString(VideoMarqueeOption.Text,
                Helper.GetIMEI().Substring(0, 6));
            VideoView1.MediaPlayer.SetMarqueeInt(VideoMarqueeOption.Enable, 1);
            VideoView1.MediaPlayer.SetMarqueeInt(VideoMarqueeOption.Size, 40);
            VideoView1.MediaPlayer.SetMarqueeInt(VideoMarqueeOption.Color, 0xFF0000);
            VideoView1.MediaPlayer.SetMarqueeInt(VideoMarqueeOption.Opacity, 100);
            VideoView1.MediaPlayer.Playing += Playing;
            VideoView1.MediaPlayer.EndReached += EndReached;
            VideoView1.MediaPlayer.Paused += Paused;
            VideoView1.PlaybackControls.ShowAndHideAutomatically = false;
            VideoView1.PlaybackControls.BackgroundColor = Color.Transparent;
            VideoView1.MediaPlayer.Fullscreen = true;
            VideoView1.PlaybackControls.MainColor = Color.White;
            // Two messages are sent in order, false then true, to whatever subscribes to
            // "LockScreenshot".
            MessagingCenter.Send((object) this, "LockScreenshot", false);
            MessagingCenter.Send((object) this, "LockScreenshot", true);
            TimerEnable = true;
            Generator = new Random();
        }

        public void Playvideo(string FilePath)
        {
            try
            {
                StopPlayer();
                // A missing license file throws here and is reported by the outer catch.
                if (!File.Exists(Add.Pass()))
                {
                    throw new Exception("License doesn't exists. Please add it in Toolbar > Add > Register\n" +
                                        Add.Pass());
                }

                // Entries are separated by commas. Each entry is Base64 text that decrypts with
                // Helper.IDkey to ASCII "deviceId,key".
                var lines = File.ReadAllText(Add.Pass()).Trim().Split(',');
                // Failures on entries before the last are silently skipped. With three entries
                // where the first is malformed, the second is for another device and the third
                // matches, the third plays and no alert appears.
                for (var i = 0; i <= lines.Count() - 1; i++)
                {
                    try
                    {
                        var values = Encoding.ASCII
                            .GetString(Decrypt(Convert.FromBase64String(lines[i]), Helper.IDkey))
                            .Split(new[] {","}, StringSplitOptions.RemoveEmptyEntries);
                        var DeviceID = values[0].ToString();
                        var DecryptKey = values[1].ToString();
                        if (Helper.GetIMEI() == DeviceID)
                        {
                            // The whole file is read and decrypted in memory before LibVLC sees
                            // any of it.
                            var input = new StreamMediaInput(new MemoryStream(Decrypt(File.ReadAllBytes(FilePath), DecryptKey)));
                            var media = new Media(LibVLC, input);
                            // The previous player and input are disposed before being replaced,
                            // and Input then keeps the new stream referenced for the length of
                            // playback.
                            VideoView1.MediaPlayer?.Dispose();
                            Input?.Dispose();
                            Input = input;
                            // The old element is removed and a fresh one is added, and the static
                            // VideoView1 now points at it.
                            stack1.Children.Clear();
                            VideoView1 = new MediaPlayerElement()
                            {
                                HorizontalOptions = LayoutOptions.FillAndExpand,
                                VerticalOptions = LayoutOptions.FillAndExpand
                            };
                            stack1.Children.Add(VideoView1);
                            if (VideoView1.MediaPlayer == null)
                            {
                                VideoView1.MediaPlayer = new MediaPlayer(media);
                            }
                            else
                            {
                                VideoView1.MediaPlayer.Media = media;
                            }
                            media.Dispose();

                            // Called before Play so the handlers and Generator exist by the time
                            // Playing fires.
                            DoOneTime();
                            VideoView1.MediaPlayer.Play();


                            break;
                        }
                        else
                        {
                            // A device mismatch is reported only when no later entry remains to
                            // try.
                            if (i == lines.Count() - 1)
                            {
                                DisplayAlert("Error", "This key is not designed for your ID.", "Ok");
                                break;
                            }
                        }
                    }
                    catch (CryptographicException e)
                    {
                        if (i == lines.Count() - 1)
                        {
                            DisplayAlert("Error", "Make sure Key is correct.\nError:" + e.Message, "Ok");
                            break;
                        }
                    }
                    catch (Exception e)
                    {
                        if (i == lines.Count() - 1)
                        {
                            DisplayAlert("Error", "Make sure Key is correct.\nError:" + e.Message, "Ok");
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                DisplayAlert("Error while playing media", e.Message, "Ok");
            }
        }

        private static string DecodeUrlString(string url)
        {
            string newUrl;
            // Unescapes repeatedly until the text stops changing, so "%2520" becomes "%20" and
            // then a space.
            while ((newUrl = Uri.UnescapeDataString(url)) != url)
                url = newUrl;
            return newUrl;
        }

        public async void OpenToolBar_Clicked(object sender, EventArgs e)
        {
            MessagingCenter.Send((object) this, "IsPickerOpen", true);
            string[] allowedTypes = new string[] {"application/octet-stream"};
            FileData fileData = await CrossFilePicker.Current.PickFile(allowedTypes);
            try
            {
                MessagingCenter.Send((object) this, "IsPickerOpen", false);
                if (fileData != null)
                {
                    // Colons become slashes, so a segment like "ABCD-1234:Movies/a.ded" turns into
                    // "ABCD-1234/Movies/a.ded".
                    string FilePath = DecodeUrlString(fileData.FilePath).Replace(":", "/").Replace("%3A", "/")
                        .Replace("%20", " ");
                    // Four characters, a dash, four characters and a slash mark the start of the
                    // kept tail, which is prefixed with "storage/". For example,
                    // ".../ABCD-1234/Movies/a.ded" becomes "storage/ABCD-1234/Movies/a.ded". With
                    // no match the decoded path is used as is.
                    string pattern = @".{4}-.{4}\/.*[\w\.]+$";
                    Regex rgx = new Regex(pattern);
                    foreach (Match match in rgx.Matches(FilePath))
                    {
                        FilePath = "storage/" + match.Value;
                    }

                    if (!File.Exists(FilePath))
                    {
                        throw new Exception(
                            "File doesn't exists. Please choose a valid file.\n" + FilePath);
                    }

                    // The check is case-sensitive, so a name ending in ".DED" is rejected.
                    if (!Path.GetFileName(FilePath).EndsWith(".ded"))
                    {
                        throw new Exception("The file you have selected is invalid. Please check and try again.");
                    }

                    Playvideo(FilePath);
                }
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error while selecting media", ex.Message, "Ok");
                return;
            }
        }

        public async void AddToolBar_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Add());
        }

        public async void HelpToolBar_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new SytaRo_Media_Player.Help());
        }

        public async void AboutToolBar_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new About());
        }

        public async void EditToolBar_Clicked(object sender, EventArgs e)
        {
            await Navigation.PushAsync(new Edit());
        }

        public void ExitToolBar_Clicked(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                bool answer = await DisplayAlert("Are you sure!", "Do you want to exit?", "Yes", "No");
                // The process is killed only on "Yes". "No" just closes the alert.
                if (answer)
                {
                    Process.GetCurrentProcess()
                        .Kill();
                    return;
                }
            });
        }

        /// <summary>
        /// Used for both license entries and media files. The key is the SHA-256 of the ASCII key
        /// text, giving a 256-bit AES key. RijndaelManaged defaults to CBC with PKCS7 and a random
        /// IV, and under CBC a wrong IV garbles only the first 16-byte block, which Skip(16)
        /// discards. A wrong key usually fails the padding check with a CryptographicException.
        /// </summary>
        public static byte[] Decrypt(byte[] value, string key)
        {
            using (var rijAlg = new RijndaelManaged())
            using (var sha = SHA256.Create())
            {
                rijAlg.Key = sha.ComputeHash(Encoding.ASCII.GetBytes(key));
                using (ICryptoTransform decryptor = rijAlg.CreateDecryptor())
                {
                    return decryptor.TransformFinalBlock(value, 0, value.Length).Skip(16).ToArray();
                }
            }
        }
    }
}

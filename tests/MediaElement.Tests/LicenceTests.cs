/*
 * Checks the licence path of the app through AppDriver, with each case on a new driver so it
 * starts from empty storage. Add must show the Android ID. It must also turn away an empty name or
 * a bad key by alert, without writing pass.licns or course.licns. Open must answer each unusable
 * pick with its own alert. Decrypt must return the plaintext after its first block and fail on a
 * wrong key.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Xamarin.Forms;
using Xunit;

namespace MediaElement.Tests
{
    public class LicenceTests
    {
        [Fact]
        public void AddShowsTheAndroidIdAndRefusesKeysThatAreNoLicence()
        {
            using var app = new AppDriver();
            var add = app.Tap("Add");
            ((IPageController)add).SendAppearing();
            // The storage stub writes 8 random bytes as lowercase hex, so the ID has 16 digits.
            Assert.Matches("^[0-9a-f]{16}$", add.FindByName<Entry>("ID").Text);
            Assert.Equal(Helper.GetIMEI(), add.FindByName<Entry>("ID").Text);

            var register = add.FindByName<Entry>("Key").Parent.LogicalChildren.OfType<Button>().Single();
            // A name of one space counts as empty, and "not base64!" fails as a key. "AAAA" is
            // well-formed base64 yet no licence, so it reaches the generic Error alert.
            foreach (var (name, key) in new[] { (" ", "AAAA"), ("Course", "not base64!"), ("Course", "AAAA") })
            {
                add.FindByName<Entry>("Name").Text = name;
                add.FindByName<Entry>("Key").Text = key;
                AppDriver.Click(register);
            }
            Assert.Equal(new[] { "Key or Name is empty", "Invalid key!" }, app.Alerts.Take(2).Select(alert => alert.Message));
            Assert.Equal("Error", app.Alerts[2].Title);
            Assert.DoesNotContain(app.Alerts[2].Message, new[] { "Key or Name is empty", "Invalid key!" });
            Assert.False(File.Exists(app.File("pass.licns")) || File.Exists(app.File("course.licns")));
        }

        /// <summary>
        /// Writes pass.licns when given, types the path as the picker's answer, and returns the
        /// first line of the one alert, or null when none came. A second alert would make
        /// SingleOrDefault throw.
        /// </summary>
        static string Open(AppDriver app, string answer, string passLicns = null)
        {
            if (passLicns != null)
                File.WriteAllText(app.File("pass.licns"), passLicns);
            Console.SetIn(new StringReader(answer + "\n"));
            app.Tap("Open");
            return app.Alerts.Select(alert => alert.Message.Split('\n')[0]).SingleOrDefault();
        }

        [Fact]
        public void OpenRefusesWhatItCannotPlay()
        {
            using (var app = new AppDriver())
                Assert.Null(Open(app, ""));
            using (var app = new AppDriver())
                Assert.Equal("The file you have selected is invalid. Please check and try again.",
                    Open(app, app.File("pass.licns"), "abc,"));
            using (var app = new AppDriver())
                Assert.Equal("File doesn't exists. Please choose a valid file.", Open(app, app.File("missing.ded")));
            using (var app = new AppDriver())
            {
                File.WriteAllText(app.File("course.ded"), "video");
                Assert.Equal("License doesn't exists. Please add it in Toolbar > Add > Register",
                    Open(app, app.File("course.ded")));
                // Cleared so that the next Open sees only its own alert.
                app.Alerts.Clear();
                Assert.Equal("Make sure Key is correct.", Open(app, app.File("course.ded"), "abc,"));
            }
        }

        [Fact]
        public void DecryptDropsTheFirstBlockAndRefusesTheWrongKey()
        {
            using var aes = Aes.Create();
            aes.Key = SHA256.HashData(Encoding.ASCII.GetBytes("the test's own key"));
            // Uses a zero IV and the SHA-256 of the key phrase as the AES key. The 32 plaintext
            // bytes are a 16-byte first block followed by the 16 bytes Decrypt should return.
            aes.IV = new byte[16];
            var plain = Encoding.ASCII.GetBytes("0123456789abcdefdevice,media key");
            var secret = aes.EncryptCbc(plain, aes.IV);

            Assert.Equal(plain.Skip(16), MainPage.Decrypt(secret, "the test's own key"));
            Assert.Throws<CryptographicException>(() => MainPage.Decrypt(secret, "another key"));
        }
    }
}

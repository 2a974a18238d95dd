/*
 * Provides a license registration page. When the page appears it fills the ID entry with
 * Helper.GetIMEI. Register checks the entered key and name, then appends them to two
 * comma-separated files in external storage. A key must be canonical Base64, and after
 * MainPage.Decrypt with Helper.IDkey its first field must equal that identifier.
 */
using Android.OS;
using System;
using System.IO;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MediaElement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Add : ContentPage
    {
        public Add()
        {
            InitializeComponent();
        }

        private async void Appears(object sender, EventArgs e)
        {
            try
            {
                this.FindByName<Entry>("ID").Text = Helper.GetIMEI();
            }
            catch (Exception ex)
            {
                await DisplayAlert("Error!", ex.Message, "Ok");
            }
        }
        public static string Pass()
        {            
            return Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "pass.licns");
        }
        public static string Course()
        {
            return Path.Combine(Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, "course.licns");
        }
        private void Register(object sender, EventArgs e)
        {
            try
            {
                string key = this.FindByName<Entry>("Key").Text.Trim();
                string name = this.FindByName<Entry>("Name").Text.Trim();
                
                // If an entry's Text is null, Trim throws, and the catch shows that exception as
                // an error alert.
                if(key == string.Empty || name == string.Empty)
                {
                    throw new Exception("Key or Name is empty");
                }


                // IsBase must run first, so Convert.FromBase64String inside IsValidID cannot fail
                // on malformed input.
                if (!IsBase(key))
                {
                    throw new Exception("Invalid key!");
                }
                if (!IsValidID(key))
                {
                    throw new Exception("This key is not designed for your ID.");
                }
                // The duplicate check is a substring match. For example, the name "Math" is
                // refused when "Mathematics," is already stored. The check is skipped unless both
                // files exist.
                if (File.Exists(Pass()) && File.Exists(Course()))
                {
                    string pass = File.ReadAllText(Pass());
                    string course = File.ReadAllText(Course());
                    if(pass.Contains(key) || course.Contains(name))
                    {
                        throw new Exception("Key or Course Already exists.");
                    }
                }

                // Each entry ends with a comma, so the file reads "k1,k2,". Keys and names pair up
                // by position across the two files.
                File.AppendAllText(Pass(), key + ",");
                File.AppendAllText(Course(), name + ",");

                DisplayAlert("Success", "License added successfully.", "Ok");
            }
            catch (Exception ex)
            {
                DisplayAlert("Error", ex.Message, "Ok");
            }
            
        }
        bool IsBase(string base64)
        {
            try
            {
                // Input decodes and re-encodes to itself only when already canonical. Padding or
                // whitespace changes make it return false, and undecodable input throws and also
                // returns false.
                string b64 = Convert.ToBase64String(Convert.FromBase64String(base64));
                if (base64 == b64)
                {
                    return true;
                }
            }
            catch (Exception)
            {

            }
            return false;
        }
        public static bool IsValidID(string key)
        {
            byte[] dec =  MainPage.Decrypt(Convert.FromBase64String(key), Helper.IDkey);

            // RemoveEmptyEntries drops blank fields. If none remain, param[0] throws, and Register
            // reports that as an error.
            string[] param = Encoding.ASCII.GetString(dec).Split(new string[] { ","}, StringSplitOptions.RemoveEmptyEntries);
            return param[0].ToString() == Helper.GetIMEI();
        }
    }
}

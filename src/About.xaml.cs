/*
 * Code-behind for a page whose three click handlers each open a fixed web address in the
 * system-preferred browser through one shared helper.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace MediaElement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class About : ContentPage
    {
        public About()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Being async void, callers don't wait for the browser to open, and errors from OpenAsync
        /// never reach the handlers.
        /// </summary>
        async void OpenUrl(Uri uri)
        {
            await Browser.OpenAsync(uri, BrowserLaunchMode.SystemPreferred);
        }

        private void Site(object sender, EventArgs e)
        {
            OpenUrl(new Uri("http://playersite.example"));
        }

        private void Youtube(object sender, EventArgs e)
        {
            OpenUrl(new Uri("http://www.youtube.com/examplechannel"));
        }

        private void Telegram(object sender, EventArgs e)
        {
            OpenUrl(new Uri("http://t.me/examplechannel"));
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace MediaElement.Tests
{
    /// <summary>
    /// The app as MainActivity joins it, with a fresh device storage, driven through the main
    /// page's toolbar without showing the main page (its start checks end the process). Alerts
    /// are kept in Alerts and answered by Answer.
    /// </summary>
    class AppDriver : IDisposable
    {
        static AppDriver() => Forms.Init();

        public readonly string Storage = Directory.CreateTempSubdirectory().FullName;
        public readonly NavigationPage Navigation;
        public readonly List<AlertArguments> Alerts = new List<AlertArguments>();
        public bool Answer;

        public AppDriver()
        {
            System.Environment.SetEnvironmentVariable("EXTERNAL_STORAGE", Storage);
            Navigation = (NavigationPage)new App().MainPage;
            Navigation.CurrentPage.IsPlatformEnabled = true;
            MessagingCenter.Subscribe<Page, AlertArguments>(this, "Xamarin.SendAlert", (page, alert) =>
            {
                Alerts.Add(alert);
                alert.SetResult(Answer);
            });
        }

        public Page Tap(string toolbarItem)
        {
            ((IMenuItemController)Navigation.CurrentPage.ToolbarItems.Single(item => item.Text == toolbarItem)).Activate();
            Navigation.CurrentPage.IsPlatformEnabled = true;
            return Navigation.CurrentPage;
        }

        public static void Click(Element button) => ((IButtonController)button).SendClicked();

        public string File(string name) => Path.Combine(Storage, name);

        public void Dispose() => MessagingCenter.Unsubscribe<Page, AlertArguments>(this, "Xamarin.SendAlert");
    }
}

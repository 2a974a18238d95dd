// Stand-in for Xamarin.Forms' Android platform (the renderer): no phone is here, so the screen is
// the console. Init puts in place the platform services Xamarin.Forms needs; LoadApplication
// starts the app, prints each page it shows, prints each alert and answers it from a line typed
// on standard input (a line starting with y takes the accept button), and keeps the program running.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms.Internals;

namespace Xamarin.Forms
{
    public static class Forms
    {
        public static void Init()
        {
            Device.PlatformServices = new ConsolePlatformServices();
            DependencyService.Register<ISystemResourcesProvider, ConsoleSystemResources>();
        }

        /// <summary>
        /// This never returns here, because nothing completes the alert queue; on Android,
        /// LoadApplication returns once the app is set.
        /// </summary>
        public static void LoadApplication(Application application)
        {
            var alerts = new BlockingCollection<AlertArguments>();
            MessagingCenter.Subscribe<Page, AlertArguments>(application, "Xamarin.SendAlert", (page, alert) =>
            {
                Console.WriteLine("<" + alert.Title + "> " + alert.Message + "  [" +
                                  string.Join("] [", new[] { alert.Accept, alert.Cancel }.Where(b => b != null)) + "]");
                alerts.Add(alert);
            });
            var navigation = (NavigationPage)application.MainPage;
            navigation.Pushed += (sender, e) => Show(e.Page);
            application.SendStart();
            Show(navigation.CurrentPage);
            foreach (var alert in alerts.GetConsumingEnumerable())
                alert.SetResult(Console.ReadLine()?.StartsWith("y") == true);
        }

        static void Show(Page page)
        {
            page.IsPlatformEnabled = true;
            Console.WriteLine("== " + page.Title + " ==");
            if (page.ToolbarItems.Count > 0)
                Console.WriteLine("[" + string.Join("] [", page.ToolbarItems.Select(item => item.Text)) + "]");
            foreach (var element in ((IElementController)page).Descendants())
            {
                var text = element switch
                {
                    Label label => label.Text,
                    Entry entry => entry.Text,
                    Button button => button.Text,
                    ImageButton imageButton => (imageButton.Source as FileImageSource)?.File,
                    ListView listView => string.Join("\n", listView.ItemsSource?.Cast<object>() ?? new object[0]),
                    _ => null
                };
                if (!string.IsNullOrEmpty(text))
                    Console.WriteLine(text);
            }
            ((IPageController)page).SendAppearing();
        }
    }

    class ConsoleSystemResources : ISystemResourcesProvider
    {
        public IResourceDictionary GetSystemResources() => new ResourceDictionary();
    }

    class ConsolePlatformServices : IPlatformServices
    {
        public bool IsInvokeRequired => false;
        public string RuntimePlatform => Device.Android;
        public OSAppTheme RequestedTheme => OSAppTheme.Unspecified;
        /// <summary>
        /// The action runs at once on the calling thread here, whereas Android posts it to the main
        /// thread's queue.
        /// </summary>
        public void BeginInvokeOnMainThread(Action action) => action();
        public Assembly[] GetAssemblies() => AppDomain.CurrentDomain.GetAssemblies();

        /// <summary>
        /// Callbacks run on thread-pool threads here; Android runs them on the main thread.
        /// </summary>
        public void StartTimer(TimeSpan interval, Func<bool> callback) => Task.Run(async () =>
        {
            do await Task.Delay(interval);
            while (callback());
        });

        public Ticker CreateTicker() => throw new NotSupportedException();
        public string GetHash(string input) => throw new NotSupportedException();
        public string GetMD5Hash(string input) => throw new NotSupportedException();

        // Labels read the font size on creation; a phone's usual sizes.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) =>
            size == NamedSize.Micro ? 10 : size == NamedSize.Medium ? 17 : size == NamedSize.Large ? 22 : 14;

        public Color GetNamedColor(string name) => throw new NotSupportedException();
        public Task<Stream> GetStreamAsync(Uri uri, CancellationToken cancellationToken) => throw new NotSupportedException();
        public IIsolatedStorageFile GetUserStoreForApplication() => throw new NotSupportedException();
        public void OpenUriAction(Uri uri) => throw new NotSupportedException();
        public void QuitApplication() => throw new NotSupportedException();
        public SizeRequest GetNativeSize(VisualElement view, double widthConstraint, double heightConstraint) => throw new NotSupportedException();
    }
}

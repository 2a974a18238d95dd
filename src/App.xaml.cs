using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using LibVLCSharp.Forms.Shared;

namespace MediaElement
{
    public partial class App : Application
    {
        public App()
        {
            InitializeComponent();
            // Wrapping the root in a NavigationPage lets other pages be pushed onto it.
            MainPage = new NavigationPage(new MainPage());
        }

        /*
         * This method hooks up all the lifecycle callbacks of the App Class
         * It will notify LibVLCSharpFormsView about OnStart, OnSleep, OnResume
         * through the Messaging Center
         */
        protected override void OnStart()
        {
            base.OnStart();
            MessagingCenter.Send(new LifecycleMessage(), "OnStart");
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            MessagingCenter.Send(new LifecycleMessage(), "OnSleep");
        }

        protected override void OnResume()
        {
            base.OnResume();
            MessagingCenter.Send(new LifecycleMessage(), "OnResume");

            // Every resume rebroadcasts the lock request, so subscribers reapply it in the
            // foreground.
            MessagingCenter.Send<object, bool>(this, "LockScreenshot", true);

        }
    }
}

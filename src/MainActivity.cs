/*
 * Entry point that starts Xamarin.Forms, then loads the app on it.
 */
using Xamarin.Forms;

namespace currentApp
{
    public class MainActivity
    {
        static void Main()
        {
            Forms.Init();
            Forms.LoadApplication(new MediaElement.App());
        }
    }
}

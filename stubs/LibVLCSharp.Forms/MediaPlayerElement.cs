// Stand-in for LibVLCSharp.Forms (not served): the Xamarin.Forms view that holds LibVLCSharp's
// MediaPlayer, and its playback controls. There is no renderer here to draw the video.
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
    public class MediaPlayerElement : ContentView
    {
        public MediaPlayer MediaPlayer { get; set; }
        public PlaybackControls PlaybackControls { get; } = new PlaybackControls();
    }

    public class PlaybackControls : ContentView
    {
        public bool ShowAndHideAutomatically { get; set; }
        public Color MainColor { get; set; }
    }

    public class LifecycleMessage
    {
    }
}

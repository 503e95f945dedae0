// Stands in for LibVLCSharp.Forms's platform video view: holds the media player and starts playing its media once both the player and AutoPlay are set.
using System;
using LibVLCSharp.Shared;
using Xamarin.Forms;

namespace LibVLCSharp.Forms.Shared
{
    public class VideoView : View
    {
        public static readonly BindableProperty MediaPlayerProperty = BindableProperty.Create(
            nameof(MediaPlayer), typeof(MediaPlayer), typeof(VideoView),
            propertyChanged: (b, o, n) => ((VideoView)b).Start());

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(
            nameof(AutoPlay), typeof(bool), typeof(VideoView), false,
            propertyChanged: (b, o, n) => ((VideoView)b).Start());

        public MediaPlayer MediaPlayer
        {
            get => (MediaPlayer)GetValue(MediaPlayerProperty);
            set => SetValue(MediaPlayerProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        private void Start()
        {
            var player = MediaPlayer;
            try
            {
                if (AutoPlay && player?.Media != null)
                    player.Play();
            }
            catch (Exception e)
            {
                // No libvlc on this machine, or the player failed: the view stays, without playback.
                Console.Error.WriteLine("VideoView: cannot play: " + e.Message);
            }
        }
    }
}

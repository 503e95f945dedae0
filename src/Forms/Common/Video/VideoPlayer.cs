/*
 * The video player view: holds the source and whether it plays at once (AutoPlay). Its platform
 * renderer plays the source and sets State from the player's events.
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.Common.Video
{
    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null);

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(
            nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), false);

        public static readonly BindableProperty StateProperty = BindableProperty.Create(
            nameof(State), typeof(PlayerState), typeof(VideoPlayer), PlayerState.Idle);

        public VideoSource Source
        {
            get => (VideoSource)GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public bool AutoPlay
        {
            get => (bool)GetValue(AutoPlayProperty);
            set => SetValue(AutoPlayProperty, value);
        }

        public PlayerState State
        {
            get => (PlayerState)GetValue(StateProperty);
            set => SetValue(StateProperty, value);
        }
    }
}

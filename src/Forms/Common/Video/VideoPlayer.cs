/*
 * The video player view: holds the source, plays it at once when AutoPlay is set, and reports its
 * State (Idle without a source, Prepared with one, Playing once it plays).
 */
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms.Common.Video
{
    public class VideoPlayer : View
    {
        public static readonly BindableProperty SourceProperty = BindableProperty.Create(
            nameof(Source), typeof(VideoSource), typeof(VideoPlayer), null,
            propertyChanged: (b, o, n) => ((VideoPlayer)b).OnSourceChanged());

        public static readonly BindableProperty AutoPlayProperty = BindableProperty.Create(
            nameof(AutoPlay), typeof(bool), typeof(VideoPlayer), false,
            propertyChanged: (b, o, n) => ((VideoPlayer)b).OnSourceChanged());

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
            private set => SetValue(StateProperty, value);
        }

        void OnSourceChanged()
        {
            if (Source == null)
                State = PlayerState.Idle;
            else if (AutoPlay)
                State = PlayerState.Playing;
            else if (State != PlayerState.Playing)
                State = PlayerState.Prepared;
        }
    }
}

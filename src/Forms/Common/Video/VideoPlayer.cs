/*
 * The video player view: holds the source, plays it at once when AutoPlay is set, and reports its
 * State (Idle without a source, Prepared with one, then Playing, Paused or Completed).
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

        public static readonly BindableProperty FillModeProperty = BindableProperty.Create(
            nameof(FillMode), typeof(FillMode), typeof(VideoPlayer), FillMode.ResizeAspect);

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

        public FillMode FillMode
        {
            get => (FillMode)GetValue(FillModeProperty);
            set => SetValue(FillModeProperty, value);
        }

        public void Play()
        {
            if (Source != null)
                State = PlayerState.Playing;
        }

        public void Pause()
        {
            if (State == PlayerState.Playing)
                State = PlayerState.Paused;
        }

        public void Stop()
        {
            if (Source != null)
                State = PlayerState.Completed;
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

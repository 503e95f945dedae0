/*
 * Plays a video passed in as the "VideoItem" navigation argument with LibVLCSharp, and can save it
 * locally. Appearing forces landscape and builds a LibVLC instance and MediaPlayer for the item's
 * URL. Disappearing forces portrait and disposes both, so each visit creates and releases its own
 * player. DownloadFile fetches the bytes through IFileDownloader and writes them with IFileSaver
 * under a name built from Title.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using LibVLCSharp.Shared;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class VideoViewModel : BaseViewModel
    {
        #region Fields
        IOrientationHandler _orientationHandler;
        IFileDownloader _fileDownloader;
        IFileSaver _fileSaver;

        private ICommand _closeCommand;
        #endregion
        #region Properties

        public ICommand CloseCommand
        {
            get
            {
                return _closeCommand ?? (_closeCommand = new Command(() => Close()));
            }
        }

        /// <summary>
        /// Throws ArgumentException when the argument is missing, so this can only be read after
        /// navigation with a "VideoItem" entry.
        /// </summary>
        public VideoElement VideoItem
        {
            get
            {
                if (InputArgs.ContainsKey("VideoItem"))
                {
                    return (VideoElement)InputArgs["VideoItem"];
                }
                throw new ArgumentException("VideoItem");
            }
        }

        private string _videoUrl;
        public string VideoUrl
        {
            get { return _videoUrl; }
            set
            { SetProperty(ref _videoUrl, value); }
        }

        private bool _autoPlay;
        public bool AutoPlay
        {
            get { return _autoPlay; }
            set { SetProperty(ref _autoPlay, value); }
        }

        private LibVLC _libVLC;
        public LibVLC LibVLC
        {
            get { return _libVLC; }
            private set { SetProperty(ref _libVLC, value); }
        }

        private MediaPlayer _mediaPlayer;
        public MediaPlayer MediaPlayer
        {
            get { return _mediaPlayer; }
            private set { SetProperty(ref _mediaPlayer, value); }
        }
        #endregion
        public VideoViewModel()
        {
            _autoPlay = false;
            _orientationHandler = IOC.Get<IOrientationHandler>();
            _fileDownloader = IOC.Get<IFileDownloader>();
            _fileSaver = IOC.Get<IFileSaver>();
        }

        public override void OnViewDisappearing()
        {
            base.OnViewDisappearing();
            _orientationHandler.ForcePortrait();
            // The property is cleared before disposal so bindings let go of the player first; the
            // player is disposed before the LibVLC instance it was created from.
            var mediaPlayer = MediaPlayer;
            MediaPlayer = null;
            mediaPlayer?.Dispose();
            LibVLC?.Dispose();
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            _orientationHandler.ForceLandscape();

            this.Title = VideoItem.VideoTitle;
            VideoUrl = VideoItem.VideoUrl;
            // LibVLCSharp requires Core.Initialize before the first LibVLC instance is created.
            LibVLCSharp.Shared.Core.Initialize();
            AutoPlay = true;
            LibVLC = new LibVLC();
            var media = new Media(LibVLC, VideoItem.VideoUrl, FromType.FromLocation);
            MediaPlayer = new MediaPlayer(media)
            {
                EnableHardwareDecoding = true,
                Fullscreen = true,
                AspectRatio = "16:9"
            };
            // The player holds its own reference to the media, so the local handle is released
            // right away.
            media.Dispose();
        }

        public async Task DownloadFile()
        {
            string msg = "Video file cannot be download and save.";
            try
            {
                var fileData = await _fileDownloader.DownloadFile(VideoUrl);
                // Null or empty data counts as failure and keeps the default message.
                if (fileData != null && fileData.Length>0)
                {
                    // Spaces in Title become underscores: "Intro Video" is saved as
                    // "Intro_Video.mp4".
                    var fileName = $"{Title.Replace(' ', '_')}.mp4";
                    _fileSaver.SaveFile(fileName, fileData);
                    msg = "Video file downloaded and saved successfully.";
                }
            }
            catch (Exception ex)
            {
                ExceptionsManager.Manage(this, ex);
            }
            // The toast is shown on every path, including after an exception has been handled.
            Dialogs.Toast(new ToastConfig(msg).SetDuration(TimeSpan.FromSeconds(DefaultToastDuration)));

        }

        #region Back

        private void Close()
        {
            _orientationHandler.RestoreOrientation();
            NavigateClose();
        }
        #endregion

    }
}

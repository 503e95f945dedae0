/*
 * Plays a recruitment video full screen with its view model's player, and offers Close and
 * Download.
 */
using System;
using Xamarin.Forms.Xaml;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VideoPage : TNContentPage
    {
        public new VideoViewModel ViewModel => base.ViewModel as VideoViewModel;

        public VideoPage()
        {
            InitializeComponent();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            ViewModel?.MediaPlayer?.Stop();
        }

        async void BtnDownload_Clicked(object sender, EventArgs e)
        {
            BtnDownload.IsEnabled = false;
            await ViewModel.DownloadFile();
            BtnDownload.IsEnabled = true;
        }
    }
}

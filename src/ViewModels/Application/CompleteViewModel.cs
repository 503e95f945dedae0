/*
 * Backs the closing screen of the application flow. When the view appears, it resolves a video
 * address in the background and publishes the result through VideoSource. It then hides the
 * loading dialog whether or not the lookup worked. Two commands lead onward: one returns to the
 * application screen, and the other first ties the cart to Owner and then opens the products menu.
 */
using System;
using System.Windows.Input;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Services;

namespace ZalveTo.Recruitment.ViewModels.Application
{
    public class CompleteViewModel : BaseViewModel
    {
        #region Private members
        private string _videoSource;
        private bool _videoAutoPlay;
        private ICommand _dontPurchaseCommand;
        /// <summary>
        /// Static, so the address is built once from the host address and shared by every instance.
        /// </summary>
        private static string CompleteVideoUrl = Consts.VideoHostAddress + "/medias/complete";
        private ICommand _center2500Command;
        #endregion
        #region Public properties
        public string Owner { get; set; }
        public string VideoSource
        {
            get { return _videoSource; }
            set { SetProperty(ref _videoSource,value); }
        }
        public bool VideoAutoPlay
        {
            get { return _videoAutoPlay; }
            set { SetProperty(ref _videoAutoPlay, value); }
        }
        public PaymentMethod PaymentMethod { get; set; }
        /// <summary>
        /// The command is created on first read and cached, so bindings always get the same
        /// instance.
        /// </summary>
        public ICommand DontPurchaseCommand => _dontPurchaseCommand ?? (_dontPurchaseCommand = new Xamarin.Forms.Command(DontPurchase));
        public ICommand Center2500Command => _center2500Command ?? (_center2500Command = new Xamarin.Forms.Command(Center2500));
        #endregion
        #region Constructor
        public CompleteViewModel()
        {
            
        }
        #endregion
        #region BaseViewModel
        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // The lookup runs off the calling thread, so VideoSource is assigned from a background
            // task.
            System.Threading.Tasks.Task.Run(async () =>
            {
                try
                {
                    // If resolving throws, the exception is caught and VideoSource keeps its
                    // previous value.
                    VideoSource = await (IOC.Get<IMenuService>().ResolveVideoUrl(CompleteVideoUrl));
                    
                }
                catch (Exception)
                {
                   
                }
                finally
                {
                    // This is in the finally block, so the loading indicator is dismissed on both
                    // success and failure.
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();
                }
            });
        }
        #endregion
        #region Commands Methods
        void DontPurchase()
        {
            NavigateTo<ApplicationViewModel>();
        }
        void Center2500()
        {
            // The cart owner is set before navigating, so the products menu opens with the cart
            // already tied to Owner.
            CartService.SetForOwner(Owner);
            NavigateTo<ProductsMenuViewModel>();
        }
        #endregion
    }
}

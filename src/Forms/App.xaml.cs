/*
 * Sets up the app: it pairs each view model with its page or view, builds a navigation stack that
 * starts at the login page, and keeps the launcher badge in step with unread alerts. The
 * constructor calls RegisterViews before creating the first page, because the login page is also
 * built through that registry. Lifecycle overrides start App Center on launch, save properties and
 * stop any playing video on sleep, and validate the version on resume. ShowPendingAlert takes an
 * alert id stored in PendingAlertId and opens the alerts screen once the user is past the login
 * and video pages.
 */
using System;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.ViewModels;
using QUABETO.Recruitment.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    public partial class App
    {
        public bool IsTakingPhoto { get; set; }
		public bool RedirectToProductsMenu { get; set; }
		public bool RedirectToShoppingCart { get; set; }
		/// <summary>
		/// Null or empty means no alert is waiting; the id stays set while the login or video page
		/// is showing, so a later ShowPendingAlert call can still act on it.
		/// </summary>
		public string PendingAlertId { get; set; }

		/// <summary>
		/// Typed shortcut to the running application; it is null if Application.Current is not an
		/// App.
		/// </summary>
		public static App Current => Xamarin.Forms.Application.Current as App;
        public App()
        {
            InitializeComponent();
			new FFImageLoading.Svg.Forms.SvgImageSourceConverter();
			// Must come before CreateView below, which looks up the page registered for
			// LoginViewModel.
			RegisterViews();

			Core.Settings.FixOldVersion();

			NavigationPage navPage = new NavigationPage(Wapps.Forms.ViewsManager.CreateView<LoginViewModel>());
			MainPage = navPage;
			// One handler serves all three events, because arrival, reading and deletion can each
			// change the unread count.
			AlertsManager.Shared.AlertArrived += AlertsManager_BadgeRefreshed;
            AlertsManager.Shared.AlertWasRead += AlertsManager_BadgeRefreshed;
            AlertsManager.Shared.AlertDeleted += AlertsManager_BadgeRefreshed;
		}

        public void ShowPendingAlert()
        {
			if (string.IsNullOrEmpty(PendingAlertId))
				return;

			Page currPage = FUtils.GetCurrentPage();
			// Returning here without clearing PendingAlertId keeps the alert pending until the
			// user leaves these pages.
			if (currPage is LoginPage || currPage is VideoPage)
				return;

			if(currPage is AlertsPage)
			{
				// The user is already on the alerts screen, so the id only needs clearing.
				PendingAlertId = string.Empty;
				return;
			}
			
			// Navigation goes through the page's view model, so a page bound to anything else gets
			// no navigation.
			if (currPage.BindingContext is ViewModels.BaseViewModel)
			{
				(currPage.BindingContext as ViewModels.BaseViewModel).NavigateTo<AlertsViewModel>(null);
			}
        }

        /// <summary>
        /// The alert argument is ignored and the badge is recounted from scratch each time: if two
        /// alerts are unread after the event, the badge shows 2.
        /// </summary>
        private void AlertsManager_BadgeRefreshed(Alert alert)
        {
            IBadgeCounter badge = IOC.Get<IBadgeCounter>();
            badge.Badge = AlertsManager.Shared.GetNonReadAlerts().Count;
        }

        protected override void OnStart()
        {
			base.OnStart();

			// Handle when your app starts
			Microsoft.AppCenter.AppCenter.Start("android={android-app-secret};" +
				  "ios={ios-app-secret};", 
                  typeof(Microsoft.AppCenter.Analytics.Analytics), 
                  typeof(Microsoft.AppCenter.Crashes.Crashes));
		}

        protected override void OnSleep()
        {
			// The save runs on a background task that is not awaited, so OnSleep can return before
			// the properties are written.
			Task.Run(async () =>
			{
				// Handle when your app sleeps.
				await SavePropertiesAsync();
			});

			// Scenario #1. Crash when a user attempts to leave the player view and go to the next page with the player in current. App crashed since it had to handle a 
			// leave box while being pushed into the next page after that.
			var player = (FUtils.GetCurrentPage() as VideoPage);
			// The player is stopped only when a VideoPage is on top; other pages are left alone.
			if (player != null)
			{
				player.ViewModel.MediaPlayer.Stop();
			}
		}

		/// <summary>
		/// Because this is async void, OnResume returns to its caller at the first await, and
		/// Validate finishes afterwards.
		/// </summary>
		protected override async void OnResume()
		{
			base.OnResume();
			await VersionControlService.Validate();
		}

		void RegisterViews()
        {
			// Each Register call pairs a view model type with the page built for it, and only
			// pairs registered here can be created or navigated to.
			Wapps.Forms.ViewsManager.Register<LoginViewModel, LoginPage>();
			Wapps.Forms.ViewsManager.Register<VisitAsGuestViewModel, VisitAsGuestPage>();
			Wapps.Forms.ViewsManager.Register<HomeViewModel, HomePage>();
			Wapps.Forms.ViewsManager.Register<SettingsViewModel, SettingsPage>();
			
			Wapps.Forms.ViewsManager.Register<PointCountViewModel, PointCountPage>();
			Wapps.Forms.ViewsManager.Register<RecruitmentViewModel, RecruitmentPage>();
			Wapps.Forms.ViewsManager.Register<WebViewViewModel, WebViewPage>();
			Wapps.Forms.ViewsManager.Register<VideoViewModel, VideoPage>();

			
			Wapps.Forms.ViewsManager.Register<ApplicationViewModel, ApplicationPage>();
            // The steps of the application flow are registered with TNViewsManager rather than
            // Wapps.Forms.ViewsManager, and so are the shopping cart steps below.
            TNViewsManager.Register<ViewModels.Application.TNAllAccessPaymentViewModel, Application.TNAllAccessPaymentView>();
            TNViewsManager.Register<ViewModels.Application.PersonalViewModel, Application.PersonalView>();
			TNViewsManager.Register<ViewModels.Application.PaymentViewModel, Application.PaymentView>();
			TNViewsManager.Register<ViewModels.Application.PlanViewModel, Application.PlanView>();
			TNViewsManager.Register<ViewModels.Application.UplineViewModel, Application.UplineView>();
            TNViewsManager.Register<QUABETO.Recruitment.Core.ViewModels.Application.FinancingTermsViewModel, QUABETO.Recruitment.Core.Pages.Application.FinancingTermsView>();
            TNViewsManager.Register<QUABETO.Recruitment.Core.ViewModels.Application.FinancingApplicationViewModel, QUABETO.Recruitment.Core.Pages.Application.FinancingApplicationView>();

			Wapps.Forms.ViewsManager.Register<TermsAndConditionsViewModel, TermsAndConditionsPage>();
			
			Wapps.Forms.ViewsManager.Register<ViewModels.Application.CompleteViewModel, Application.CompletePage>();
			
			Wapps.Forms.ViewsManager.Register<ProductsLoginViewModel, ProductsLoginPage>();
			Wapps.Forms.ViewsManager.Register<ProductsMenuViewModel, ProductsMenuPage>();
			Wapps.Forms.ViewsManager.Register<ProductDetailViewModel, ProductDetailPage>();
			Wapps.Forms.ViewsManager.Register<ShoppingCartViewModel, ShoppingCartPage>();

			
			TNViewsManager.Register<ViewModels.ShoppingCart.CartViewModel, ShoppingCart.CartView>();
			TNViewsManager.Register<ViewModels.ShoppingCart.DeliveryViewModel, ShoppingCart.DeliveryView>();
			TNViewsManager.Register<ViewModels.ShoppingCart.PaymentViewModel, ShoppingCart.PaymentView>();
			TNViewsManager.Register<ViewModels.ShoppingCart.PaymentTNAllAccessViewModel, ShoppingCart.PaymentTNAllAccessView>();

			
			Wapps.Forms.ViewsManager.Register<ViewModels.ShoppingCart.SHCompleteViewModel, ShoppingCart.SHCompletePage>();
			
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.CrmViewModel, CrmPage>();
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.ContactsViewModel, ContactsPage>();
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.ContactDetailsViewModel, ContactDetailsPage>();
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.ContactNoteDetailsViewModel, ContactNoteDetailsPage>();
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.CampaignDetailsViewModel, CampaignDetailsPage>();
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.CampaignEditViewModel, CampaignEditPage>();
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.EditCampaignViewModel, EditCampaignPage>();
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.SelectDeviceContactViewModel, SelectDeviceContactPage>();
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.EditContactViewModel, EditContactPage>();
			Wapps.Forms.ViewsManager.Register<ViewModels.Crm.NewImdContactViewModel, NewImdContactPage>();
            Wapps.Forms.ViewsManager.Register<ViewModels.Crm.FavoritesVideoViewModel, FavoritesVideoPage>();

            Wapps.Forms.ViewsManager.Register<FAQsViewModel, FAQsPage>();
            Wapps.Forms.ViewsManager.Register<NotificationsViewModel, NotificationsPage>();
            Wapps.Forms.ViewsManager.Register<AlertsViewModel, AlertsPage>();
        }
    }
}

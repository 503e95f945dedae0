/*
 * Builds the home screen: settings and alerts toolbar entries with an unread-alert badge, an
 * accordion list of five sections, and a quote-of-the-day footer. The toolbar is built in one of
 * two ways by platform, and RefreshNotificationsBadge updates whichever one was built. List rows
 * are rebuilt whenever the binding context changes, and a tap either expands a section or
 * navigates. The footer is bound to the page itself, and reading the quote text can refresh the
 * stored quote.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HomePage : TNContentPage
    {
        private ObservableCollection<CollapsingCellItem> _rows;

        /// <summary>
        /// Only created in the non-Android branch, so only the iOS path of
        /// RefreshNotificationsBadge reads it.
        /// </summary>
        private NotificationsBadgeView _badgeView;

        public HomeViewModel ViewModel => this.BindingContext as HomeViewModel;

        public HomePage()
        {
            InitializeComponent();

            // Android gets plain secondary toolbar items, with the alerts item kept in
            // NotificationsItem so the badge service can decorate it later; other platforms get
            // custom views.
            if (Device.RuntimePlatform == Device.Android)
            {
                var settingsItem = new ToolbarItem("Settings", "settings.png", () => ViewModel.GoToSettingsPageCommand.Execute(null), ToolbarItemOrder.Secondary, 0);
                this.NotificationsItem = new ToolbarItem("Notifications", "notifications.png", () => ViewModel.GoToAlertsCommand.Execute(null), ToolbarItemOrder.Secondary, 0);
                this.ToolbarItems.Add(this.NotificationsItem);
                this.ToolbarItems.Add(settingsItem);
            }
            else
            {
                // Settings is added first and alerts second; RefreshNotificationsBadge relies on
                // this order when it reads ToolbarItems[1] as the alerts item.
                this._badgeView = new NotificationsBadgeView();
                var settingsView = new ToolbarIconView(new FileImageSource() { File = "settings.png" });

                this.ToolbarItems.Add(new ToolbarItemExtended(settingsView, () => this.ViewModel.GoToSettingsPageCommand.Execute(null), ToolbarItemOrder.Secondary));
                this.ToolbarItems.Add(new ToolbarItemExtended(this._badgeView, () => this.ViewModel.GoToAlertsCommand.Execute(null), ToolbarItemOrder.Secondary));
            }

            this.ListView.ItemTapped += ItemTappedAction;
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            this.ViewModel.Title = "ZalveTo";
            NavigationPage.SetHasBackButton(this, false);
            // Passing true makes the Android branch update the badge even before this page is
            // reported as the current page.
            this.RefreshNotificationsBadge(true);
            this.ShowPendingAlert();
            AlertsManager.Shared.AlertArrived += AlertsManager_AlertArrived;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            AlertsManager.Shared.AlertArrived -= AlertsManager_AlertArrived;
        }

        void AlertsManager_AlertArrived(Alert obj)
        {
            RefreshNotificationsBadge();
        }

        /// <summary>
        /// Runs only the base class appearing logic, skipping this page's badge refresh,
        /// pending-alert check and alert subscription.
        /// </summary>
        public new void Appear()
        {
            base.OnAppearing();
        }

        private void ShowPendingAlert()
        {
            // When the app holds a pending alert id, the alerts page opens half a second later on
            // the main thread; the id is not cleared here.
            if (!string.IsNullOrEmpty(App.Current.PendingAlertId))
            {
                FUtils.InvokeOnMainThreadAfterDelay(TimeSpan.FromSeconds(0.5), () =>
                {
                    this.ViewModel.GoToAlertsCommand.Execute(null);
                });
            }
        }

        public void RefreshNotificationsBadge(bool fromAppearing = false)
        {
            var nonReadAlerts = AlertsManager.Shared.GetNonReadAlerts().Count;
            if (Device.RuntimePlatform == Device.Android)
            {
                // Outside OnAppearing, the Android badge only changes while this page is current;
                // the count becomes the badge text, so 3 unread shows "3" and 0 shows an empty
                // badge.
                if (!fromAppearing && FUtils.GetCurrentPage(null) != this)
                    return;

                DependencyService.Get<IToolbarItemBadgeService>().SetBadge(this, this.NotificationsItem, nonReadAlerts > 0 ? nonReadAlerts.ToString() : "", Color.Red, Color.White);
            }
            else if (Device.RuntimePlatform == Device.iOS)
            {
                // On iOS the count goes into the badge view and the alerts toolbar item is
                // refreshed; other platforms get no badge update.
                this._badgeView.Badge = nonReadAlerts;
                var item = this.ToolbarItems[1] as ToolbarItemExtended;
                item.Refresh();
            }
        }


        protected override void OnBindingContextChanged()
        {
            // The footer is bound to the page, so its bindings resolve against this page's
            // properties rather than the view model.
            base.OnBindingContextChanged();
            ((StackLayout)this.ListView.Footer).BindingContext = this;

            // Only the Recruitment row carries a sub-item list, so tapping it expands; the other
            // four have a view model type and no list, so tapping them navigates.
            var rowRecruitment = new CollapsingCellItem
            {
                Header = new NavigationItem { Title = "Recruitment" },
                NavigationItemList = new List<NavigationItem>(),
                BackgroundColor = Color.White
            };

            if (ViewModel.RecruitmentRoots != null)
                foreach (var menuElement in ViewModel.RecruitmentRoots)
                {
                    // Elements flagged as external HTML open the web view page and all others open
                    // the recruitment page, with the element passed as the command parameter.
                    rowRecruitment.NavigationItemList.Add(new NavigationItem
                    {
                        Title = menuElement.MenuItem,
                        TapCommand = menuElement.IsExternalHtml ? new Command<MenuElement>(ViewModel.GoToWebViewPage) : new Command<MenuElement>(ViewModel.GoToRecruitmentPage),
                        CommandParameter = menuElement
                    });
                }

            var rowApplication = new CollapsingCellItem
            {
                Header = new NavigationItem { Title = "Application" },
                ViewModel = TabbedViewModelType.ApplicationVm,
                BackgroundColor = Color.White,
            };

            var rowProducts = new CollapsingCellItem
            {
                Header = new NavigationItem { Title = "Products" },
                ViewModel = TabbedViewModelType.ProductsVm,
                BackgroundColor = Color.White
            };

            var rowContacts = new CollapsingCellItem
            {
                Header = new NavigationItem { Title = "Contacts" },
                ViewModel = TabbedViewModelType.ContactsVm,
                BackgroundColor = Color.White
            };

            var rowPointCount = new CollapsingCellItem
            {
                Header = new NavigationItem { Title = "Point Count" },
                ViewModel = TabbedViewModelType.PointCountVm,
                BackgroundColor = Color.White
            };

            this._rows = new ObservableCollection<CollapsingCellItem>
            {
                rowRecruitment,
                rowApplication,
                rowProducts,
                rowContacts,
                rowPointCount
            };

            var template = new DataTemplate(typeof(CollapsingCell));
            template.SetBinding(CollapsingCell.IsExpandedProperty, "IsExpanded");
            template.SetBinding(CollapsingCell.NavigationItemListProperty, "NavigationItemList");

            this.ListView.ItemsSource = this._rows;
            this.ListView.ItemTemplate = template;
        }

        /// <summary>
        /// Pulls today's quote from the IOC-registered IQuoteService, wrapping the text in quotes
        /// and prefixing the author with a dash, e.g. author X becomes "- X".
        /// </summary>
        public void UpdateQuote()
        {
            IQuoteService dailyQuoteService = IOC.Get<IQuoteService>();
            this.QuoteOfTheDayText = $"\"{dailyQuoteService.TodaysQuote.QuoteText}\"";
            this.QuoteOfTheDayAuthor = $"- {dailyQuoteService.TodaysQuote.QuoteAuthor}";
        }

        public string QuoteOfTheDayText
        {
            get
            {
                // A read can fetch a new quote, which sets this property, the author and
                // LastUpdated and raises their change notifications.
                CheckLastUpdateTime();
                return Settings.QuoteOfTheDayText;
            }
            set
            {
                if (Settings.QuoteOfTheDayText == value)
                    return;

                Settings.QuoteOfTheDayText = value;
                OnPropertyChanged();
            }
        }

        public string QuoteOfTheDayAuthor
        {
            get => Settings.QuoteOfTheDayAuthor;
            set
            {
                if (Settings.QuoteOfTheDayAuthor == value)
                    return;

                Settings.QuoteOfTheDayAuthor = value;
                OnPropertyChanged();
            }
        }

        public DateTime LastUpdated
        {
            get => Settings.LastAccessedTime;
            set
            {
                if (Settings.LastAccessedTime == value)
                    return;

                Settings.LastAccessedTime = value;
                OnPropertyChanged();
            }
        }

        public void CheckLastUpdateTime()
        {
            // Refreshes when more than one second has passed since LastUpdated, compared in UTC:
            // last 10:00:00 and now 10:00:02 refreshes, now 10:00:00.5 does not.
            var datetimenow = DateTime.Now.ToUniversalTime();
            var lastdate = LastUpdated.AddSeconds(1).ToUniversalTime();
            if (datetimenow > lastdate)
            {
                UpdateQuote();
                LastUpdated = datetimenow;
            }

        }

        /// <summary>
        /// Returning true consumes the hardware back press, so this page is not popped.
        /// </summary>
        protected override bool OnBackButtonPressed() => true;

        private ToolbarItem NotificationsItem { get; set; }

        /// <summary>
        /// Opening a row first collapses the first other row found open, so only one section is
        /// open at a time.
        /// </summary>
        void ItemTappedAction(object sender, ItemTappedEventArgs itea)
        {
            var row = itea.Item as CollapsingCellItem;
            if (row == null)
                return;

            if (!row.IsExpanded)
            {
                for (int i = 0; i < this._rows.Count; i++)
                {
                    var collapseCellItem = this._rows[i];
                    if (collapseCellItem.IsExpanded)
                    {
                        // The replacement keeps header and sub-list and resets rotation to 0;
                        // replacing the item raises a Replace notification so the list redraws
                        // that cell.
                        this._rows[i] = new CollapsingCellItem
                        {
                            IsExpanded = false,
                            Header = collapseCellItem.Header,
                            NavigationItemList = collapseCellItem.NavigationItemList,
                            Rotation = 0
                        };
                        break;
                    }
                }
            }

            var position = this._rows.IndexOf(row);

            if (row.NavigationItemList != null)
            {
                // Each toggle adds 180 degrees to the row's rotation: 0 to 180 on open, 180 to 360
                // on close.
                var newRotation = row.Rotation + 180;
                this._rows[position] = new CollapsingCellItem
                {
                    IsExpanded = !row.IsExpanded,
                    Header = row.Header,
                    NavigationItemList = row.NavigationItemList,
                    Rotation = newRotation
                };
            }
            else
                this.NavigateTo(row.ViewModel);

            // Clears the selection the tap leaves behind, so the row is not left highlighted.
            this.ListView.SelectedItem = null;
        }

    }
}

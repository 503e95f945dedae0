/*
 * Exposes the menu tree fetched at construction and turns a chosen entry or a command into
 * navigation. Section entries go to the recruitment view model with the entry as a parameter, web
 * entries are first copied into a web page item, and settings and alerts open with no parameters.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels
{
    public class HomeViewModel : BaseViewModel
    {
        private IMenuService _menuService;
        public HomeViewModel()
        {
            _menuService = IOC.Get<IMenuService>();
            // Read once here, so a later replacement of the service's MenuTree is not seen by this
            // property.
            RecruitmentRoots = _menuService.MenuTree;
        }

        public List<MenuElement> RecruitmentRoots { get; private set; }

        private Command _goToSettingsPageCommand;
        /// <summary>
        /// Created on first read and cached, so bindings always get the same command instance.
        /// </summary>
        public ICommand GoToSettingsPageCommand => _goToSettingsPageCommand ?? (_goToSettingsPageCommand = new Command(() =>
        {
            GoToSettingsPage();
        }));

        private ICommand _goToAlertsCommand;
        public ICommand GoToAlertsCommand => _goToAlertsCommand ?? (_goToAlertsCommand = new Command(() =>
        {
            GoToAlertsPage();
        }));

        public event PropertyChangedEventHandler PropertyChanged;

        public void GoToRecruitmentPage(MenuElement rootItem)
        {
            Title = string.Empty;
            // The key comes from nameof, so it stays equal to the target property's name if that
            // property is renamed.
            NavigateTo<RecruitmentViewModel>(new Dictionary<string, object>()
            {
                { nameof(RecruitmentViewModel.RootItem), rootItem}
            });
        }
        public void GoToWebViewPage(MenuElement rootItem)
        {
            Title = string.Empty;
            // Only the entry's address and title are carried over to the web page.
            WebPageItem webItem = new WebPageItem()
            {
                Url = rootItem.MenuUrl,
                Title = rootItem.MenuItem,
            };
            NavigateTo<WebViewViewModel>(new Dictionary<string, object>()
            {
                { nameof(WebViewViewModel.WebItem), webItem}
            });
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when no argument is
        /// passed.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        private void GoToSettingsPage()
        {
            NavigateTo<SettingsViewModel>(null);
        }

        private void GoToAlertsPage()
        {
            NavigateTo<AlertsViewModel>(null);
        }
    }
}

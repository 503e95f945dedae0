/*
 * The tab menu shown after login: one tab for each TabbedViewModelType, in that order, each with
 * its own navigation stack. Pages that want the whole screen set HasTabbar to false.
 */
using System.Threading.Tasks;
using Xamarin.Forms;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public class TabMenuPage : TabbedPage
    {
        public static readonly BindableProperty HasTabbarProperty =
            BindableProperty.CreateAttached("HasTabbar", typeof(bool), typeof(TabMenuPage), true);

        public static TabMenuPage Current { get; private set; }

        public TabMenuPage()
        {
            Current = this;
            AddTab<HomeViewModel>("Home");
            AddTab<ApplicationViewModel>("Application");
            AddTab<ProductsLoginViewModel>("Products");
            AddTab<ViewModels.Crm.CrmViewModel>("Contacts");
            AddTab<PointCountViewModel>("Point Count");
        }

        public static void SetHasTabbar(BindableObject page, bool value)
        {
            page.SetValue(HasTabbarProperty, value);
        }

        /// <summary>
        /// Shows the Products tab with the catalogue on top of its login page.
        /// </summary>
        public async void SwitchToProductsMenu()
        {
            await ShowProductsMenu(true);
        }

        /// <summary>
        /// Shows the Products tab with the shopping cart on top of the catalogue.
        /// </summary>
        public async void SwitchToCart()
        {
            var tab = await ShowProductsMenu(false);
            await tab.PushAsync(Wapps.Forms.ViewsManager.CreateView<ShoppingCartViewModel>());
        }

        async Task<NavigationPage> ShowProductsMenu(bool animated)
        {
            var tab = (NavigationPage)Children[(int)TabbedViewModelType.ProductsVm];
            CurrentPage = tab;
            await tab.PopToRootAsync(false);
            await tab.PushAsync(Wapps.Forms.ViewsManager.CreateView<ProductsMenuViewModel>(), animated);
            return tab;
        }

        void AddTab<TViewModel>(string title)
        {
            Children.Add(new NavigationPage(Wapps.Forms.ViewsManager.CreateView<TViewModel>()) { Title = title });
        }
    }
}

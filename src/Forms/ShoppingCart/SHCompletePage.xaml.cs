/*
 * On appearing, removes every page from the navigation stack except this one, ProductsLoginPage
 * and ApplicationPage entries, so Back cannot reach the screens in between.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms.ShoppingCart
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SHCompletePage : TNContentPage
    {
        public SHCompletePage()
        {
            InitializeComponent();
        }

       protected override void OnAppearing()
       {
            base.OnAppearing();

            // The loop walks a copy, because RemovePage changes the live stack while it is being
            // enumerated.
            foreach (var item in new List<Page>(this.Navigation.NavigationStack))
            {
                if (!(item is ProductsLoginPage) && item != this && !(item is ApplicationPage)) {
                    Navigation.RemovePage(item);
                }
            }
        }

    }
}

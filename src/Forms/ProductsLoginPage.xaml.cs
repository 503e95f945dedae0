/*
 * Code-behind for the product login screen; it only loads its XAML-defined layout through
 * InitializeComponent.
 */
using Acr.UserDialogs;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.ViewModels;

namespace ZalveTo.Recruitment.Forms
{
    public partial class ProductsLoginPage : TNContentPage
    {
        public ProductsLoginPage()
        {
            InitializeComponent();
        }
    }
}

/*
 * Shows the cart subtotal with a dollar sign over a cart image.
 */
using ZalveTo.Recruitment.Core;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    [XamlCompilation(XamlCompilationOptions.Skip)]
    public partial class CartIconView : ContentView
    {
        public CartIconView()
        {
            InitializeComponent();

            Refresh();
        }

        /// <summary>
        /// Reads CartService.GetSubtotal again. The constructor calls it once, so later cart
        /// changes show only after another call.
        /// </summary>
        public void Refresh()
        {
            LblTotal.Text = "$"+CartService.GetSubtotal(); 
        }
    }
}

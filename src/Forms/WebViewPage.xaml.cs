/*
 * Shows a web page or a PDF, at the address its view model holds, under its title.
 */
using Xamarin.Forms.Xaml;

namespace ZalveTo.Recruitment.Forms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : TNContentPage
    {
        public WebViewPage()
        {
            InitializeComponent();
        }
    }
}

/*
 * A content page that builds its whole layout from markup when constructed.
 */
namespace QUABETO.Recruitment.Core
{
	using Xamarin.Forms;
	
    using Xamarin.Forms.Xaml;	    
    
    [XamlFilePath("TestPage.xaml")]
	public class TestPage : ContentPage
	{
		public TestPage()
        {
			// Without this call the page shows no content.
			this.InitializeComponent ();
		}

		private void InitializeComponent()
		{
			this.LoadFromXaml(typeof(TestPage));
		}
	}
}

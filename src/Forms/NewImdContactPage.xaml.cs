/*
 * Builds the contact-entry page from its XAML markup, adding no logic of its own.
 */
using ZalveTo.Recruitment.ViewModels.Crm;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.Forms
{
	public partial class NewImdContactPage : TNContentPage
	{
		public NewImdContactPage()
		{
			InitializeComponent ();
		}
	}
}

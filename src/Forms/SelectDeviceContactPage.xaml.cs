/*
 * Lists device contacts for SelectDeviceContactViewModel, with search and paged loading. Search
 * text reaches the view model's Criteria only when the search button is pressed, or as an empty
 * string when the box is cleared. Tapping a contact passes it to AddContact. When the last loaded
 * contact scrolls into view, the next page is requested.
 */
using System;
using System.Linq;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.ViewModels.Crm;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Forms
{
	public partial class SelectDeviceContactPage : TNContentPage
    {
		public SelectDeviceContactViewModel ViewModel => (SelectDeviceContactViewModel)base.ViewModel;

        public SelectDeviceContactPage ()
		{
			InitializeComponent ();

            UseLoadingDialog = false;

			SearchBar.SearchButtonPressed += SearchBar_SearchButtonPressed;
            SearchBar.TextChanged += SearchBar_TextChanged;

			ContactsListView.ItemTapped += (sender, e) => {

				var contact = e.Item as Contact;

				if (contact != null)
                    ViewModel.AddContact(contact);
            };

            ContactsListView.ItemAppearing += ContactsListView_ItemAppearing;
        }

        void SearchBar_SearchButtonPressed (object sender, EventArgs e)
        {   
            ViewModel.Criteria = SearchBar.Text;
        }

        void SearchBar_TextChanged(object sender, TextChangedEventArgs e)
        {
			// Typing alone does not filter the list, but clearing the box resets the criteria at
			// once.
			if (SearchBar.Text == "")
				ViewModel.Criteria = "";
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ((ContentView)ContactsListView.Footer).BindingContext = BindingContext;
        }

        void ContactsListView_ItemAppearing(object sender, ItemVisibilityEventArgs e)
        {
            // Comparing against the last item in Contacts requests the next page when the list
            // scrolls to its end.
            if (e.Item == ViewModel.Contacts.Last())
            {
                ViewModel.LoadNextPageOfContacts();
            }
        }

    }
}

/*
 * A list of contacts of one type: search by name, filter by status, refresh, tap for details,
 * and the ways to add one (by hand, from the device's contacts, an IMD by number).
 */
using System;
using Xamarin.Forms;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.ViewModels.Crm;

namespace ZalveTo.Recruitment.Forms
{
    public partial class ContactsPage : TNContentPage
    {
        const string ByHand = "New Contact";
        const string FromDevice = "From Device Contacts";
        const string ImdByNumber = "IMD by Number";

        public new ContactsViewModel ViewModel => base.ViewModel as ContactsViewModel;

        public ContactsPage()
        {
            InitializeComponent();
        }

        void ContactsList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            ContactsList.SelectedItem = null;
            ViewModel.GoToContactDetailsPage((Contact)e.Item);
        }

        void Refresh_Clicked(object sender, EventArgs e)
        {
            ViewModel.LoadContactsCommand.Execute(null);
        }

        async void Add_Clicked(object sender, EventArgs e)
        {
            var choices = ViewModel.CrmContactType == ContactType.Imd
                ? new[] { ByHand, FromDevice, ImdByNumber }
                : new[] { ByHand, FromDevice };
            var choice = await DisplayActionSheet("Add Contact", "Cancel", null, choices);
            if (choice == ByHand)
                ViewModel.AddContact();
            else if (choice == FromDevice)
                ViewModel.SelectContact();
            else if (choice == ImdByNumber)
                ViewModel.AddImdContact();
        }
    }
}

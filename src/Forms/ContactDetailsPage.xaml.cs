/*
 * A contact's details: the header, ways to reach the contact, edit and delete, and the contact's
 * campaigns and notes, each opened by a tap.
 */
using Xamarin.Forms;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.ViewModels.Crm;

namespace ZalveTo.Recruitment.Forms
{
    public partial class ContactDetailsPage : TNContentPage
    {
        public new ContactDetailsViewModel ViewModel => base.ViewModel as ContactDetailsViewModel;

        public ContactDetailsPage()
        {
            InitializeComponent();
        }

        void CampaignsList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            CampaignsList.SelectedItem = null;
            ViewModel.GoToCampaingDetailsPage((Campaign)e.Item);
        }

        void NotesList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            NotesList.SelectedItem = null;
            ViewModel.GoToNotesDetailsPage((ContactNote)e.Item);
        }
    }
}

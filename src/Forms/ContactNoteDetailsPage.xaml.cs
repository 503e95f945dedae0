/*
 * A contact's note: its text to type, save and delete; a new note has nothing to delete.
 */
using ZalveTo.Recruitment.ViewModels.Crm;

namespace ZalveTo.Recruitment.Forms
{
    public partial class ContactNoteDetailsPage : TNContentPage
    {
        public new ContactNoteDetailsViewModel ViewModel => base.ViewModel as ContactNoteDetailsViewModel;

        public ContactNoteDetailsPage()
        {
            InitializeComponent();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            if (ViewModel.NewNote)
                ToolbarItems.Remove(DeleteItem);
        }
    }
}

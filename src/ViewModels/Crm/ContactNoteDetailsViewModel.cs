/*
 * Shows, creates, edits or deletes a single contact note passed under "ContactNote". A note whose
 * id equals `Consts.DefaultId` is treated as new and editable. Any other note is read-only and
 * titled "Note Details". Saving writes `Body` back into the note object, stamps `DateUpdated` and
 * calls the note service. Both save and successful delete return to the previous page.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
    public class ContactNoteDetailsViewModel : BaseViewModel
    {
        private readonly IContactNoteService _contactNoteService;

        /// <summary>
        /// Throws `ArgumentException` when the navigation arguments lack "ContactNote". Every read
        /// goes back to `InputArgs`, so changes made through it affect the caller's object.
        /// </summary>
        public ContactNote Note
        {
            get
            {
                if (!InputArgs.ContainsKey("ContactNote"))
                    throw new ArgumentException("Note");

                return (ContactNote) InputArgs["ContactNote"];
            }
        }

        public string Body
        {
            get => _body;
            // Caps the text at 750 characters. An 800-character value is stored, then `Body` is
            // set again to its first 750 characters. That second pass is within the limit, so the
            // recursion stops.
            set
            {
                SetProperty(ref _body, value);

                if (Body != null && Body.Length > 750)
                {
                    Body = Body.Substring(0, 750);
                }
            }
        }

        public ContactNoteDetailsViewModel()
        {
            _contactNoteService = IOC.Get<IContactNoteService>();
        }

        public ICommand SaveNoteCommand
        {
            get { return _saveNoteCommand ?? (_saveNoteCommand = new Command(async () => { await SaveNote(); })); }
        }

        public ICommand DeleteNoteCommand
        {
            get
            {
                return _deleteNoteCommand ??
                       (_deleteNoteCommand = new Command(async () => await DidPressDelete()));
            }
        }

        public bool NewNote { get; set; }
        public bool IsReadonly { get; set; }
        
        #region Backing fields
        
        private string _body;
        private Command _saveNoteCommand;
        private Command _deleteNoteCommand;
        
        #endregion

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();

            // Both flags come from the same id test and are always opposites.
            IsReadonly = !(Note.ContactNoteId == Consts.DefaultId);
            NewNote = Note.ContactNoteId == Consts.DefaultId;
            Title = NewNote ? "New Note" : "Note Details";
            Body = Note.Note;
        }
        
        private async Task DidPressDelete()
        {
            var confirmation =
                await Dialogs.ConfirmAsync("Are you sure you want to delete this note?", "Confirmation", "Yes",
                    "No");

            if (confirmation)
            {
                await DeleteNote();
            }
        }
        
        private async Task SaveNote()
        {
            try
            {
                IsBusy = true;

                // Writes into the passed-in note object itself before the service call, so the
                // caller's note changes even if the save then fails.
                Note.Note = Body;
                Note.DateUpdated = DateTime.Now;

                // `NewNote` tells the service whether to treat this as a new note or an update.
                await _contactNoteService.SaveContactNote(Note, NewNote);

                IsBusy = false;

                NavigateBack();
            }
            catch (Exception ex)
            {
                IsBusy = false;

                ExceptionsManager.Manage(this, ex);

                // A hard-coded six-second toast, not the base `DefaultToastDuration` used
                // elsewhere.
                Dialogs.Toast(new ToastConfig("Cannot save note for contact.")
                    .SetDuration(TimeSpan.FromSeconds(6)));
            }
        }

        private async Task DeleteNote()
        {
            try
            {
                IsBusy = true;

                var result = await _contactNoteService.DeleteContactNote(Note.ContactNoteId);

                IsBusy = false;

                // A false result from the service leaves the page open with no message.
                if (result)
                {
                    NavigateBack();
                }
            }
            catch (Exception ex)
            {
                IsBusy = false;

                ExceptionsManager.Manage(this, ex);
            }
        }
    }
}

/*
 * The Contacts tab's jobs through its view models against stubs/Server: the lists and their
 * filtering, adding by hand, editing and deleting, importing from the phone's address book, adding
 * an IMD by number, reaching a contact and notes; then the form rules they rest on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Acr.UserDialogs;
using Stubs.Phone;
using Xunit;
using ZalveTo;
using ZalveTo.Recruitment.Core;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Services;
using ZalveTo.Recruitment.ViewModels;
using ZalveTo.Recruitment.ViewModels.Crm;

namespace QUABETO.Recruitment.Tests
{
    /// <summary>
    /// Hosts a view model as its page does (arguments, dialogs, navigation and results recorded)
    /// on the phone's main thread.
    /// </summary>
    public class CrmHost
    {
        /// <summary>
        /// The fixture that logs in and runs work on the phone's main thread.
        /// </summary>
        readonly AppFixture _app;

        /// <summary>
        /// Each host starts from a known state. It logs in, then answers every dialog still open
        /// with its last button until none is current, so an earlier test's dialog never becomes
        /// this test's Dialog.
        /// </summary>
        public CrmHost(AppFixture app)
        {
            _app = app;
            _app.LogIn();
            while (UserDialogsImpl.Current != null)
                UserDialogsImpl.Current.Answer(UserDialogsImpl.Current.Buttons.Last());
            // Reset so that no page arguments carry over from an earlier test.
            Utils.PageArgs = null;
            Clear();
        }

        /// <summary>
        /// The target of the latest navigation; each navigation overwrites it and the arguments
        /// below.
        /// </summary>
        public Type To;
        public Dictionary<string, object> Args;
        /// <summary>
        /// Set by NavigateBackDelegate and never cleared except by Clear, so a test that checks it
        /// twice resets it itself.
        /// </summary>
        public bool Back;
        /// <summary>
        /// Messages from ResultsHandler, collected across commands until Clear.
        /// </summary>
        public List<string> Results = new List<string>();

        /// <summary>
        /// Builds and loads the view model on the main thread. The setUp callback runs before
        /// OnViewAppearing, so hooks it adds see the first load. The view model is returned only
        /// after the work passed to _app.Run completes.
        /// </summary>
        public T Open<T>(Dictionary<string, object> args, Action<T> setUp = null) where T : BaseViewModel, new()
        {
            T vm = null;
            _app.Run(() =>
            {
                vm = new T { InputArgs = args, Dialogs = UserDialogs.Instance };
                vm.NavigationHandler = (to, a, modal) => { To = to; Args = a; };
                vm.NavigateBackDelegate = () => Back = true;
                // Only the Message of each result is kept, appended in order.
                vm.ResultsHandler = r => Results.AddRange(r.Select(x => x.Message));
                setUp?.Invoke(vm);
                vm.OnViewAppearing();
            });
            return vm;
        }

        public void Run(Action work) => _app.Run(work);

        /// <summary>
        /// Runs a service call through the fixture and returns its result, so a test can read or
        /// change server state in a single statement.
        /// </summary>
        public TResult Call<TResult>(Func<System.Threading.Tasks.Task<TResult>> work) => _app.Run(work);

        /// <summary>
        /// Needs an open dialog: when UserDialogsImpl.Current is null, the call fails.
        /// </summary>
        public void Answer(string button) => _app.Run(() => UserDialogsImpl.Current.Answer(button));

        /// <summary>
        /// The text of the open dialog, or null when none is open.
        /// </summary>
        public string Dialog => UserDialogsImpl.Current?.Message;

        public List<string> Shown
        {
            get
            {
                // Each shared list is locked while it is copied. The result is a snapshot with
                // notices first and toasts after, and it does not change when later notices
                // arrive.
                lock (PhonePlatform.Notices) lock (UserDialogsImpl.Toasts)
                    return PhonePlatform.Notices.Concat(UserDialogsImpl.Toasts).ToList();
            }
        }

        public void Clear()
        {
            lock (PhonePlatform.Notices) PhonePlatform.Notices.Clear();
            lock (UserDialogsImpl.Toasts) UserDialogsImpl.Toasts.Clear();
            // MainThread.Errors is cleared too, so a check such as Assert.Empty(MainThread.Errors)
            // sees only errors from this test.
            lock (MainThread.Errors) MainThread.Errors.Clear();
            Results.Clear();
            To = null;
            Args = null;
            Back = false;
        }

        /// <summary>
        /// Polls up to 200 times at 50 ms, about ten seconds. It then asserts once more, so a
        /// condition that never holds fails the test instead of hanging it.
        /// </summary>
        public void WaitFor(Func<bool> done)
        {
            for (int i = 0; i < 200 && !done(); i++)
                PhonePlatform.Wait(TimeSpan.FromMilliseconds(50));
            Assert.True(done());
        }

        public Contact NewContact(ContactType type, string first, string phone = "205-555-0177", string status = null)
        {
            // The e-mail is built from the lowercased first name, and the phone defaults to the
            // one the campaign tests expect in their SMS notice.
            var contact = new Contact { FirstName = first, LastName = "Tester", Email = first.ToLower() + "@example.com", Phone = phone, ContactType = type, ContactStatusID = status };
            return Call(() => IOC.Get<IContactService>().AddContact(contact)).Item1;
        }

        /// <summary>
        /// Any type other than Imd reads the prospect list.
        /// </summary>
        public List<Contact> ServerContacts(ContactType type) => Call(() => type == ContactType.Imd
            ? IOC.Get<IContactService>().GetImdContacts()
            : IOC.Get<IContactService>().GetProspectContacts());
    }

    [Collection("App")]
    public class ContactsTests
    {
        readonly AppFixture _app;
        readonly CrmHost _host;

        public ContactsTests(AppFixture app)
        {
            _app = app;
            _host = new CrmHost(app);
        }

        /// <summary>
        /// ToDictionary throws if two pairs share a key.
        /// </summary>
        static Dictionary<string, object> Args(params (string, object)[] pairs) => pairs.ToDictionary(p => p.Item1, p => p.Item2);

        [Fact]
        public void ListsShowTheServersContactsOfEachTypeAndNarrowByNameAndStatus()
        {
            var imd = _host.NewContact(ContactType.Imd, "Imdlister");
            var amy = _host.NewContact(ContactType.Prospect, "Amy", status: "2");
            var prospects = _host.Open<ContactsViewModel>(Args(("ContactType", ContactType.Prospect)));
            var imds = _host.Open<ContactsViewModel>(Args(("ContactType", ContactType.Imd)));

            // A contact already on the server, not one added by this test, appears in the prospect
            // list.
            Assert.Contains(prospects.FilteredContacts, c => c.LastName == "Lopez");
            Assert.DoesNotContain(prospects.FilteredContacts, c => c.ContactId == imd.ContactId);
            Assert.Contains(imds.FilteredContacts, c => c.ContactId == imd.ContactId);

            // Any word of the filter, in either name.
            prospects.FilterCriteria = "  LOP   amy nothing ";
            // Each word of the filter is matched on its own, ignoring case and extra spaces. "LOP"
            // matches the seeded contact with id 1, "amy" matches the contact added above, and
            // "nothing" matches no one. Any single matching word is enough to show a contact.
            Assert.Equal(new[] { 1, amy.ContactId }, prospects.FilteredContacts.Select(c => c.ContactId));
            prospects.FilterCriteria = "";
            // The filter is emptied first, so only the status narrows the list.
            prospects.SelectedContactStatus = prospects.ContactStatuses.First(s => s.Id == "2");
            var names = prospects.FilteredContacts.Select(c => c.FirstName).ToList();
            Assert.All(prospects.FilteredContacts, c => Assert.Equal("2", c.ContactStatusID));
            Assert.Equal(new[] { "Amy", "Maria" }, names.Intersect(new[] { "Amy", "Maria" }));
            // The filtered list is sorted by first name.
            Assert.Equal(names.OrderBy(n => n), names);
            prospects.SelectedContactStatus = prospects.ContactStatuses[0];
            // The first status in the list narrows nothing: every loaded contact is shown again.
            Assert.Equal(prospects.Contacts.Count, prospects.FilteredContacts.Count);
        }

        [Fact]
        public void PullingTheListShowsAContactAddedOnTheServerSince()
        {
            _app.Run(() => _app.App.MainPage = new ZalveTo.Recruitment.Forms.TabMenuPage());
            // _app.Phone sends a text command to the stub phone and returns the screen as text.
            _app.Phone("tab Contacts");
            Assert.DoesNotContain("Pulled Tester", _app.Phone("row ContactTypesList 0"));
            // The contact is added on the server only, after the list was first shown.
            _host.NewContact(ContactType.Prospect, "Pulled");

            Assert.Contains("Pulled Tester", _app.Phone("pull ContactsList"));
        }

        [Fact]
        public void AddByHandStoresTheContactAfterTheConfirmation()
        {
            var form = _host.Open<EditContactViewModel>(Args(("Contact", new Contact { ContactId = Consts.DefaultId }), ("ContactType", ContactType.Imd)));
            // Validation runs before any server call, so its message can be read right after the
            // call without Run.
            form.SaveCommand.Execute(null);
            // The first name is reported first among the missing fields.
            Assert.Equal("First Name is required", _host.Results.First());

            _host.Results.Clear();
            form.FirstName.Value = "Handy";
            form.LastName.Value = "Added";
            form.SaveCommand.Execute(null);
            // Either an e-mail or a phone is enough to pass this check.
            Assert.Equal("Email or Phone required", _host.Results.Single());

            form.Phone.Value = "2055550123";
            form.City.Value = "Tempe";
            form.State.Value = GlobalService.States[2].Name;
            form.ContactStatus.Value = GlobalService.ContactStatuses.Last().Name;
            // Once the form is valid, a confirmation dialog comes before anything is stored.
            _host.Run(() => form.SaveCommand.Execute(null));
            Assert.Equal("Provided user info will be stored by ZalveTo.", _host.Dialog);
            _host.Answer("yes");

            Assert.Equal(typeof(ContactDetailsViewModel), _host.To);
            var added = (Contact)_host.Args["Contact"];
            Utils.PageArgs = null;
            var stored = _host.ServerContacts(ContactType.Imd).Single(c => c.ContactId == added.ContactId);
            // The phone was typed as digits but is stored with dashes. State and status were
            // picked by name but are stored by their ids.
            Assert.Equal(("Handy", "205-555-0123", "Tempe", GlobalService.States[2].Id, GlobalService.ContactStatuses.Last().Id),
                (stored.FirstName, stored.Phone, stored.City, stored.State, stored.ContactStatusID));
        }

        [Fact]
        public void AnEditIsStoredAndShownAndDeleteRemovesTheContact()
        {
            // a status the app's list lacks shows as none
            var contact = _host.NewContact(ContactType.Prospect, "Editme", status: "99");
            var form = _host.Open<EditContactViewModel>(Args(("Contact", contact), ("ContactType", ContactType.Prospect)));
            // Opening with a status the app's list lacks raises no error on the main thread.
            Assert.Empty(MainThread.Errors);
            Assert.Null(form.ContactStatus.Value);
            form.City.Value = "Mesa";
            _host.Run(() => form.SaveCommand.Execute(null));
            // Saving an existing contact navigates back rather than to its details.
            Assert.True(_host.Back);
            // The details page opens with no arguments, yet it still shows the edited city.
            var details = _host.Open<ContactDetailsViewModel>(new Dictionary<string, object>());
            Assert.Equal("Mesa", details.CrmContact.City);
            Assert.Equal("Mesa", _host.ServerContacts(ContactType.Prospect).Single(c => c.ContactId == contact.ContactId).City);

            // Reset because the save above already set it.
            _host.Back = false;
            _host.Run(() => details.DeleteCommand.Execute(null));
            _host.Answer("Yes");
            Assert.True(_host.Back);
            Assert.DoesNotContain(_host.ServerContacts(ContactType.Prospect), c => c.ContactId == contact.ContactId);
        }

        [Fact]
        public void ImportFromTheDeviceFillsTheEditFormAndSavingStoresIt()
        {
            var offMain = false;
            // The handler is attached before the load starts, so every change of the list is
            // checked for its thread.
            var select = _host.Open<SelectDeviceContactViewModel>(Args(("ContactType", ContactType.Prospect)),
                vm => vm.Contacts.CollectionChanged += (s, e) => offMain |= !MainThread.IsMainThread);
            // The permission prompt may or may not be open, so it is answered only if present.
            if (UserDialogsImpl.Current?.Title == "Permission")
                _host.Answer("Allow");
            // The stub address book has 12 contacts, and the load is asynchronous.
            _host.WaitFor(() => select.Contacts.Count == 12);

            // a search typed over another shows only its own matches, the list changed on the main thread
            _host.Run(() => { select.Criteria = "a"; select.Criteria = "walk"; });
            Assert.Equal(new[] { "Walker" }, select.Contacts.Select(c => c.LastName));
            Assert.False(offMain);
            _host.Run(() => select.AddContact(select.Contacts[0]));
            Assert.Equal(typeof(EditContactViewModel), _host.To);

            // The dictionary is kept in a local variable because Clear sets _host.Args to null.
            var args = _host.Args;
            args.Remove("RemoveSource");
            _host.Clear();
            var form = _host.Open<EditContactViewModel>(args);
            // Every field of the form comes from the picked device contact.
            Assert.Equal(("Alice", "Walker", "555-201-0101", "alice.walker@example.com"), (form.FirstName.Value, form.LastName.Value, form.Phone.Value, form.Email.Value));
            _host.Run(() => form.SaveCommand.Execute(null));
            _host.Answer("yes");
            Assert.Contains(_host.ServerContacts(ContactType.Prospect), c => c.FirstName == "Alice" && c.Phone == "555-201-0101");
        }

        [Fact]
        public void AddAnImdByNumberOpensTheServersImdOrSaysWhyNot()
        {
            var lookup = _host.Open<NewImdContactViewModel>(Args(("ContactType", ContactType.Imd)));
            lookup.AddCommand.Execute(null);
            // An empty number is refused before any lookup.
            Assert.Equal("IMD Number is required", _host.Results.Single());

            lookup.ImdNumber = "99999999Z";
            _host.Run(() => lookup.AddCommand.Execute(null));
            // An unknown number is reported in a dialog that repeats it.
            Assert.Contains("999", _host.Dialog);
            _host.Answer("Ok");

            lookup.ImdNumber = "44444444D";
            // The setter formats the input: "44444444D" becomes "444-44-444D", split 3-2-3 with
            // the letter kept at the end.
            Assert.Equal("444-44-444D", lookup.ImdNumber);
            _host.Run(() => lookup.AddCommand.Execute(null));
            Assert.Equal(typeof(ContactDetailsViewModel), _host.To);
            var found = (Contact)_host.Args["Contact"];
            Assert.Equal("Raul", found.FirstName);
            // The contact found on the server is opened and stored with the formatted number.
            Assert.Contains(_host.ServerContacts(ContactType.Imd), c => c.ContactId == found.ContactId && c.ContactIMDNum == "444-44-444D");
        }

        [Fact]
        public void CallSmsEmailAndCalendarReachThePhone()
        {
            var contact = _host.NewContact(ContactType.Prospect, "Reachme", "602-555-0101");
            var details = _host.Open<ContactDetailsViewModel>(Args(("Contact", contact), ("ContactType", ContactType.Prospect)));
            _host.Run(() =>
            {
                details.PhoneCallCommand.Execute(null);
                details.SendSmsCommand.Execute(null);
                details.SendEmailCommand.Execute(null);
                details.ShowCalendarCommand.Execute(null);
            });
            var shown = string.Join("\n", _host.Shown);
            // The phone call keeps the stored dashes, while the SMS notice below uses digits only.
            Assert.Contains("tel:602-555-0101", shown);
            Assert.Contains("SMS to 6025550101", shown);
            Assert.Contains("mailto:reachme@example.com", shown);
            Assert.Contains("Calendar", shown);

            _host.Clear();
            contact.Phone = "";
            _host.Run(() => details.SendSmsCommand.Execute(null));
            // An empty phone stops the SMS, and only this notice is shown.
            Assert.Equal(new[] { "No phone number registered" }, _host.Shown);
        }

        [Fact]
        public void NotesAreAddedEditedDeletedAndListedNewestFirst()
        {
            var contact = _host.NewContact(ContactType.Prospect, "Noted");
            var args = Args(("Contact", contact), ("ContactType", ContactType.Prospect));
            var details = _host.Open<ContactDetailsViewModel>(args);
            foreach (var text in new[] { "First note", "Second note" })
            {
                // The command only records the navigation; the note page is opened with those
                // arguments.
                _host.Run(() => details.AddNoteCommand.Execute(null));
                var note = _host.Open<ContactNoteDetailsViewModel>(_host.Args);
                note.Body = text;
                _host.Run(() => note.SaveNoteCommand.Execute(null));
                // Keeps the two saves apart in time, so the newest-first order is decided by
                // distinct times.
                Thread.Sleep(20);
            }
            // Reopened so that the notes are loaded again from the server.
            details = _host.Open<ContactDetailsViewModel>(args);
            Assert.Equal(new[] { "Second note", "First note" }, details.ContactNotes.Select(n => n.Note));

            // Index 1 is the oldest note, "First note".
            var edit = _host.Open<ContactNoteDetailsViewModel>(Args(("ContactNote", details.ContactNotes[1])));
            edit.Body = "First note, edited";
            _host.Run(() => edit.SaveNoteCommand.Execute(null));
            details = _host.Open<ContactDetailsViewModel>(args);
            // After its edit, the first note lists first, ahead of "Second note".
            Assert.Equal(new[] { "First note, edited", "Second note" }, details.ContactNotes.Select(n => n.Note));

            // the contact's page, appearing again after each delete, shows the notes left, then none
            foreach (var left in new[] { new[] { "Second note" }, new string[0] })
            {
                // Index 0 is deleted each time, so the loop empties the list in two passes.
                var delete = _host.Open<ContactNoteDetailsViewModel>(Args(("ContactNote", details.ContactNotes[0])));
                _host.Run(() => delete.DeleteNoteCommand.Execute(null));
                _host.Answer("Yes");
                _host.Run(() => details.OnViewAppearing());
                Assert.Equal(left, details.ContactNotes.Select(n => n.Note));
            }
            Assert.False(details.NotesAvailable);
        }

        [Fact]
        public void WithTheServerStoppedDeletingANoteSaysConnectionErrorAndEndsTheBusyState()
        {
            // The note exists only on this page. The delete fails because the server is stopped.
            var note = _host.Open<ContactNoteDetailsViewModel>(Args(("ContactNote", new ContactNote { ContactNoteId = 1, Note = "Kept" })));
            try
            {
                _app.StopServer();
                _host.Run(() => note.DeleteNoteCommand.Execute(null));
                _host.Answer("Yes");
            }
            finally
            {
                _app.RestartServer();
            }
            // A single connection message, and the page neither stays busy nor navigates back.
            Assert.Equal("Check your internet connection and try again.", _host.Results.Single());
            Assert.False(note.IsBusy);
            Assert.False(_host.Back);
        }

        [Fact]
        public void TheContactFormChecksItsFields()
        {
            var form = _host.Open<EditContactViewModel>(Args(("Contact", new Contact { ContactId = Consts.DefaultId }), ("ContactType", ContactType.Prospect)));
            form.FirstName.Value = "Val";
            form.LastName.Value = "Idate";
            form.Email.Value = "not-an-email";
            // Returns false and reports only the e-mail error, because both names are set.
            Assert.False(form.ValidateAndShowErrors());
            Assert.Equal("Email is invalid", _host.Results.Single());

            _host.Results.Clear();
            form.Email.Value = "val@example.com";
            // Two characters are reported as too short; "ABC Co" passes.
            form.Company.Value = "AB";
            Assert.False(form.ValidateAndShowErrors());
            Assert.Equal("Company is too short", _host.Results.Single());

            form.Company.Value = "ABC Co";
            form.Phone.Value = "6025550101";
            // Ten digits are formatted 3-3-4 with dashes as they are set.
            Assert.Equal("602-555-0101", form.Phone.Value);
            Assert.True(form.ValidateAndShowErrors());
        }
    }
}

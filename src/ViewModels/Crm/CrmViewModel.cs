/*
 * Shows a two-item menu, "Prospects" and "Independent Marketing Directors". Each item's tap
 * command opens `ContactsViewModel` with its `ContactType` as the "ContactType" navigation
 * argument.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalveTo.Recruitment.Core.Domain;
using Xamarin.Forms;

namespace ZalveTo.Recruitment.ViewModels.Crm
{
    public class CrmViewModel : BaseViewModel
    {
        public ObservableCollection<NavigationItem> ContactTypes { get; set; }

        public CrmViewModel()
        {
            ContactTypes = new ObservableCollection<NavigationItem>()
            {
                new NavigationItem()
                {
                    // Both items share `GoToContactsPage` and differ only in `CommandParameter`,
                    // which the command hands to it.
                    Title = "Prospects",
                    TapCommand = new Command<ContactType>(GoToContactsPage),
                    CommandParameter = ContactType.Prospect
                },
                new NavigationItem()
                {
                    Title = "Independent Marketing Directors",
                    TapCommand = new Command<ContactType>(GoToContactsPage),
                    CommandParameter = ContactType.Imd
                }
            };
        }

        public override void OnViewAppearing()
        {
            base.OnViewAppearing();
            Title = "Contacts";
        }

        private void GoToContactsPage(ContactType type)
        {
            // Cleared before navigating; `OnViewAppearing` sets "Contacts" again on return.
            Title = string.Empty;
            var inputArgs = new Dictionary<string, object>() {{"ContactType", type}};

            NavigateTo<ContactsViewModel>(inputArgs);
        }
    }
}

/*
 * Loads IMD and prospect contacts through one API call that takes a type code, and keeps the
 * latest result of each in static caches shared by every instance. The Cached getters make no
 * request and return null until the matching load has finished. Add, save, delete and lookup pass
 * straight through and leave both caches untouched.
 */
using System.Collections.Generic;
using ZalveTo.Recruitment.Core.Domain;
using System.Threading.Tasks;
using System;

namespace ZalveTo.Recruitment.Core.Services
{
    public class ContactService : IContactService
    {
        /// <summary>
        /// Type codes sent to GetContactsAPICall: 0 selects prospects and 1 selects IMD contacts.
        /// </summary>
        private const int ProspectContactsType = 0;
        private const int ImdContactsType = 1;
        private static List<Contact> CachedImdContacts { get; set; }
        private static List<Contact> CachedProspectContacts { get; set; }

        public async Task<List<Contact>> GetImdContacts()
        {
            var call = new GetContactsAPICall();
            // Each call replaces the cached list with the new result, even if that result is
            // empty.
            CachedImdContacts = await call.GetContacts(ImdContactsType);
            return CachedImdContacts;
        }

        public List<Contact> GetCachedImdContacts()
        {
            return CachedImdContacts;
        }

        public List<Contact> GetCachedProspectContacts()
        {
            return CachedProspectContacts;
        }

        public async Task<List<Contact>> GetProspectContacts()
        {
            var call = new GetContactsAPICall();
            CachedProspectContacts = await call.GetContacts(ProspectContactsType);
            return CachedProspectContacts;
        }

        public async Task<Tuple<Contact, string>> AddContact(Contact contact)
        {
            AddContactAPICall call = new AddContactAPICall();
            return await call.AddContact(contact);
        }

        public async Task<Tuple<Contact, string>> SaveContact(Contact contact)
        {
            var call = new SaveContactAPICall();
            return await call.SaveContact(contact);
        }

        public async Task<bool> DeleteContact(int contactId)
        {
            var call = new DeleteContactAPICall();
            return await call.DeleteContact(contactId);
        }

        public async Task<Tuple<Contact, string>> ImdLookup(string imdNo)
        {
            IMDLookupsAPICall call = new IMDLookupsAPICall();
            return await call.GetImdLookup(imdNo);
        }
    }
}

/*
 * Contract for contact calls: fetching prospect and Imd lists, adding, saving or deleting a
 * contact, and looking up an Imd by number. It also reads the cached lists synchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core.Services
{
    public interface IContactService
    {
        Task<List<Domain.Contact>> GetProspectContacts();
        Task<List<Domain.Contact>> GetImdContacts();
        Task<Tuple<Contact, string>> AddContact(Contact contact);
        Task<Tuple<Contact, string>> SaveContact(Contact contact);
        Task<bool> DeleteContact(int contactId);
        /// <summary>
        /// The lookup key is an Imd number as a string, and the result pairs the contact with a
        /// string.
        /// </summary>
        Task<Tuple<Contact, string>> ImdLookup(string imdNo);
        List<Contact> GetCachedImdContacts();
        List<Contact> GetCachedProspectContacts();
    }
}

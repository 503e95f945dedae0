/*
 * Contract for paging through contacts. Reload takes an optional filter, and PageSize and
 * CurrentPage hold the paging position.
 */
using System.Collections.Generic;
using ZalveTo.Recruitment.Core.Contacts;

namespace ZalveTo.Recruitment
{
    public interface IAddressBookHelper
    {
        void Reload(string criteria = null);

        int PageSize { get; set; }

        int CurrentPage { get; set; }

        List<IContact> GetNextPageOfContacts();
    }
}

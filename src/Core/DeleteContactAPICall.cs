/*
 * Deletes a contact by its id on the server and reports whether the server answered 200 or 204.
 */
using System.Net;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public class DeleteContactAPICall : TNBaseAPICall
    {
        public DeleteContactAPICall()
        {
            MockResponse = false;
        }

        public async Task<bool> DeleteContact(int contactId)
        {
            var resp = await DeleteAsync<object>("/Contacts/" + contactId + "/");
            // A recorded exception is thrown, while any other status, such as 404, just gives
            // false.
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            return resp.HttpStatusCode == HttpStatusCode.OK || resp.HttpStatusCode == HttpStatusCode.NoContent;
        }
    }
}

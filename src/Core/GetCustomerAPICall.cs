/*
 * Fetches the logged-in customer as a User, throwing any exception the call recorded but not
 * checking the status code.
 */
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public class GetCustomerAPICall : TNBaseAPICall
    {
        public GetCustomerAPICall()
        {
            MockResponse = false;
        }

        public async Task<User> ExecuteAsync()
        {
            var resp = await GetAsync<User>("/Customers/");
            if (resp.Exception != null)
            {
                throw resp.Exception;
            }

            return resp.Content;
        }
    }
}

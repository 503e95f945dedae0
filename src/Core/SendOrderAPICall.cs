/*
 * Hands the cart to the inherited PostAsync with the path "/Orders/" and returns that response,
 * whose typed content is an Output holding one Message string.
 */
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class SendOrderAPICall : TNBaseAPICall
    {
        public SendOrderAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<Output>> Execute(Cart cart)
        {
            return await PostAsync<Output>("/Orders/", cart);
        }

        public class Output
        {
            public string Message { get; set; }
        }
    }
}

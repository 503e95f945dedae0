/*
 * Posts the user number to Login. Because the constructor turns MockResponse on, Execute returns
 * the embedded core.productsLogin.success.json content after a one-second delay instead of calling
 * the server.
 */
using System;
using ZalveTo.Recruitment.Core.Rest;
using Newtonsoft.Json;
using System.Threading.Tasks;

namespace ZalveTo.Recruitment.Core
{
    public class ProductsLoginAPICall : TNBaseAPICall
    {
        public ProductsLoginAPICall()
        {
            MockResponse = true;
        }

        public async Task<IRestResponse<Output>> Execute(string userNumber)
        {
            // The anonymous object serializes as a single userNumber field.
            var input = new
            {
                userNumber
            };

            return await PostAsync<Output>("Login", input);
        }

        protected override string GetMockResponse(string api, object input = null)
        {
            return ReadMockFile("core.productsLogin.success.json");
        }

        public class Output
        {
            public string UserId { get; set; }
        }


    }
}

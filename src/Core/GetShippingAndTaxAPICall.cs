/*
 * Asks the server for shipping and tax on a cart and returns the whole response, which CartService
 * reads through ProductsService.ContentOf.
 */
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public class GetShippingAndTaxAPICall : TNBaseAPICall
    {
        public GetShippingAndTaxAPICall()
        {
            MockResponse = false;
        }

        public async Task<IRestResponse<Output>> Execute(Cart cart)
        {
            // Only Items and ShippingAddress are sent, as an anonymous object, so payment and
            // billing details are not part of this request.
            return await PostAsync<Output>("/Cart/ShippingAndTax/", new { cart.Items, cart.ShippingAddress });
        }

        /// <summary>
        /// The server's three figures; CartService keeps only ShippingAndTax in the cart.
        /// </summary>
        public class Output
        {
            public double Shipping { get; set; }
            public double Tax { get; set; }
            public double ShippingAndTax { get; set; }
        }
    }
}

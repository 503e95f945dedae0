/*
 * The product catalogue from the server: the categories (root or under a parent) and the
 * products of a category.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using QUABETO.Recruitment.Core.Common.Exceptions;
using ZalveTo.Recruitment.Core.Domain;
using ZalveTo.Recruitment.Core.Rest;

namespace ZalveTo.Recruitment.Core
{
    public static class ProductsService
    {
        public static async Task<List<ProductCategory>> GetCategoriesAsync(ProductCategory parent)
        {
            return ContentOf(await new GetProductCategoriesAPICall().Execute(parent?.Id)) ?? new List<ProductCategory>();
        }

        public static async Task<List<Product>> GetProductsAsync(ProductCategory category)
        {
            return ContentOf(await new GetProductsAPICall().Execute(category.Id)) ?? new List<Product>();
        }

        /// <summary>
        /// The answer's content; a failed call throws, with the server's message when it sent one.
        /// </summary>
        internal static T ContentOf<T>(IRestResponse<T> response)
        {
            if (response.Exception != null)
                throw response.Exception;
            if (response.HttpResponseMessage.IsSuccessStatusCode)
                return response.Content;

            string message = null;
            try { message = JsonConvert.DeserializeObject<ApiError>(response.RawContent)?.Message; }
            catch (JsonException) { }
            throw new ServiceCallException(message ?? "The server answered " + (int)response.HttpStatusCode + ".");
        }
    }
}

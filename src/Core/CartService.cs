/*
 * The shopping cart of the session (Session.Instance.Cart): its owner, its lines and totals, the
 * All Access subscription among them, and the server calls for shipping and tax and the checkout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ZalveTo.Recruitment.Core.Domain;

namespace ZalveTo.Recruitment.Core
{
    public static class CartService
    {
        public const string TNAllAccessSku = "TNALLACCESS";

        public static Cart Current => Session.Instance.Cart;

        public static event Action CartChanged;

        /// <summary>
        /// The All Access product: the one last added to the cart, or a placeholder with no Id.
        /// </summary>
        public static Product TNAllAccess { get; private set; } = new Product { Sku = TNAllAccessSku };

        /// <summary>
        /// Starts shopping for a customer (SSN or IMD number); another customer gets an empty cart.
        /// </summary>
        public static void SetForOwner(string owner)
        {
            if (Current.Owner != owner)
            {
                Current.Owner = owner;
                Clear();
            }
        }

        /// <summary>
        /// Adds delta (negative to take away) to the product's quantity; a line left at 0 is removed.
        /// </summary>
        public static void AddProduct(Product product, int delta)
        {
            if (IsTNAllAccess(product))
                TNAllAccess = product;

            var item = ItemOf(product);
            if (item == null)
            {
                if (delta <= 0)
                    return;
                Current.Items.Add(item = new CartItem { Product = product });
            }
            item.Quantity += delta;
            if (item.Quantity <= 0)
                Current.Items.Remove(item);
            CartChanged?.Invoke();
        }

        public static void RemoveProduct(Product product)
        {
            var item = ItemOf(product);
            if (item != null && Current.Items.Remove(item))
                CartChanged?.Invoke();
        }

        public static int GetQuantityOfProduct(Product product) => ItemOf(product)?.Quantity ?? 0;

        public static IEnumerable<CartItem> GetItems() => Current.Items.ToList();

        public static decimal GetSubtotal() => Current.GetSubtotal();

        public static decimal GetPpv() => Current.GetPpv();

        public static decimal GetTotal() => Current.GetTotal();

        /// <summary>
        /// What the card for the common products pays: their subtotal plus shipping and tax.
        /// </summary>
        public static decimal GetTotalWithoutTNAllAccess() =>
            Current.Items.Where(i => !IsTNAllAccess(i.Product)).Sum(i => (decimal)(i.Quantity * i.Product.AutoShipPrice)) + (decimal)Current.ShippingAndTax;

        public static bool ContainsTNAllAccessProduct() => Current.Items.Any(i => IsTNAllAccess(i.Product));

        public static bool ContainsCommonProducts() => Current.Items.Any(i => !IsTNAllAccess(i.Product));

        /// <summary>
        /// Asks the server for the shipping and tax of the cart and keeps it in the cart.
        /// </summary>
        public static async Task<double> GetShippingAndTaxAsync()
        {
            var output = ProductsService.ContentOf(await new GetShippingAndTaxAPICall().Execute(Current));
            Current.ShippingAndTax = output.ShippingAndTax;
            return Current.ShippingAndTax;
        }

        /// <summary>
        /// Sends the order and returns the server's message; the cart is emptied after.
        /// </summary>
        public static async Task<string> CheckoutAsync()
        {
            var output = ProductsService.ContentOf(await new SendOrderAPICall().Execute(Current));
            Clear();
            return output.Message;
        }

        static void Clear()
        {
            Current.Items.Clear();
            Current.ShippingAndTax = 0;
            Current.Payment = null;
            Current.PaymentForTNAllAccess = null;
            Current.ShippingAddress = new Address();
            Current.BillingAddress = new Address();
            CartChanged?.Invoke();
        }

        static CartItem ItemOf(Product product) => Current.Items.FirstOrDefault(i => i.Product.Id == product.Id);

        static bool IsTNAllAccess(Product product) => string.Equals(product.Sku, TNAllAccessSku, StringComparison.OrdinalIgnoreCase);
    }
}

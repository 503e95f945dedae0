/*
 * Shopping cart with items, payment methods and addresses; totals come from the items' auto-ship
 * prices plus a separately set shipping-and-tax amount.
 */
using System.Collections.Generic;
namespace ZalveTo.Recruitment.Core.Domain
{
    public class Cart
    {
        public List<CartItem> Items { get; set; }
        public PaymentMethod Payment { get; set; }
        public PaymentMethod PaymentForTNAllAccess { get; set; }
        public Address ShippingAddress { get; set; }
        public Address BillingAddress { get; set; }
        public double ShippingAndTax { get; set; }
        public string Owner { get; set; }

        public Cart()
        {
            Items = new List<CartItem>();
            ShippingAddress = new Address();
            BillingAddress = new Address();
        }

        public decimal GetSubtotal()
        {
            decimal total = 0;
            foreach(var item in Items)
            {
                // Uses AutoShipPrice, not Price, so quantity 3 at 12.5 adds 37.5; every item needs
                // a Product set or this throws.
                total += (decimal)(item.Quantity * item.Product.AutoShipPrice);
            }

            return total;
        }

        public decimal GetPpv()
        {
            decimal ppv = 0;
            foreach(var item in Items)
            {
                // Ppv is a float times the quantity, converted to decimal only after multiplying;
                // an empty cart gives 0.
                ppv += (decimal)(item.Product.Ppv * item.Quantity);
            }

            return ppv;
        }

        public decimal GetTotal()
        {
            // ShippingAndTax is added as stored; nothing in Cart computes it.
            return GetSubtotal() + (decimal)ShippingAndTax;
        }

    }
}

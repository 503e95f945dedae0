/*
 * Pairs a Product with the quantity that Cart multiplies it by.
 */
namespace ZalveTo.Recruitment.Core
{
    public class CartItem
    {
        public int Quantity { get; set; }
        public Product Product { get; set; }

        public CartItem()
        {
        }
    }
}

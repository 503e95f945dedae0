/*
 * Catalog item with prices, image paths, sku, weight, Ppv and PDF fields. Cart.GetSubtotal
 * multiplies AutoShipPrice, not Price, by quantity, and Cart.GetPpv uses Ppv; Weight and Ppv are
 * floats while the prices are doubles.
 */
using Newtonsoft.Json;

namespace ZalveTo.Recruitment.Core
{
    public class Product
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public double Price { get; set; }
        public double AutoShipPrice { get; set; }
        public string ImagePath { get; set; }
        public string BigImagePath { get; set; }
        public string Sku { get; set; }
        public float Weight { get; set; }
        public float Ppv { get; set; }
        public string PDFText { get; set; }
        public string PDFURL { get; set; }

        public Product()
        {
        }
    }
}

/*
 * A product category of the catalogue: its sub-categories or its products, each list filled when
 * it is first loaded.
 */
using System.Collections.Generic;

namespace ZalveTo.Recruitment.Core
{
    public class ProductCategory
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public bool HasSubCategories { get; set; }
        public List<ProductCategory> SubCategories { get; set; } = new List<ProductCategory>();
        public List<Product> Products { get; set; } = new List<Product>();
    }
}

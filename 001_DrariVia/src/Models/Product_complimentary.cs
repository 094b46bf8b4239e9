/*
 * Plain data model for a complimentary product entry: a discount type, a minimum and maximum
 * count, an amount, two keys, a name and a comment.
 */
namespace DrariVia.Models
{
    public class Product_complimentary
    {
        public int Discount_type { get; set; }
        public double Min_count { get; set; }
        public double Max_count { get; set; }
        public double Amount { get; set; }
        public int Pk_product_complimentary { get; set; }
        public int Pk_product_basket_complimentary { get; set; }
        public string Name_product_compelet_complimentary { get; set; }
        public string Comment { get; set; }
    }
}

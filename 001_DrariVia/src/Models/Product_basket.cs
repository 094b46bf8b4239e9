/*
 * Plain property bag for a product basket: its key, name, inventory and sales amount.
 */
namespace DrariVia.Models
{
    public class Product_basket
    {
        public int Pk_product_basket { set; get; }
        public string Name_basket { set; get; }
        public double Inventory { set; get; }
        public double Sales_factor_amount { set; get; }
    }
}

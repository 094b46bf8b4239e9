namespace DrariVia.Models
{
    /// <summary>
    /// Sales_amount_child is a double, so fractional child quantities are allowed.
    /// </summary>
    public class SalesFactorDetailChildOutput
    {
        /// <summary>
        /// نام محصول زیر مجموعه
        /// </summary>
        public string Name_product_child { set; get; }

        /// <summary>
        /// نام محصول زیر مجموعه
        /// </summary>
        public string Name_product_basket_child { set; get; }

        /// <summary>
        /// میزان کالا
        /// </summary>
        public double Sales_amount_child { set; get; }

        /// <summary>
        /// نام محصول زیر مجموعه همراه با نام سبد
        /// </summary>
        public string Name_child_complete => string.IsNullOrEmpty(Name_product_basket_child) ? Name_product_child : Name_product_child + " " + Name_product_basket_child;
    }
}

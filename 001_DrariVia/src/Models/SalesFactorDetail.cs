using System.Collections.Generic;

namespace DrariVia.Models
{
    public class SalesFactorDetail
    {
        public int Pkey { get; set; }

        public int Pk_product { get; set; }

        public string Name_product { get; set; }

        public double Sales_amount { set; get; }

        public double Sales_price1 { set; get; }

        public double Sales_price2 { set; get; }

        /// <summary>
        /// Stored as given, not derived from Sales_amount and the prices.
        /// </summary>
        public double Sum_price { get; set; }

        public bool Is_complimentary { set; get; }

        public int Pk_parent_complimentary { set; get; }

        public bool Has_basket { get; set; }

        public bool Has_production { get; set; }

        /// <summary>
        /// No initializer, so this is null until assigned or deserialized.
        /// </summary>
        public List<SalesFactorDetailChildOutput> List_sales_factor_detail_child { set; get; }

    }
}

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

        /// <summary>
        /// آیا سطر اشانتیون نیست، دکمه های ویرایش و حذف فقط برای این سطرها است
        /// </summary>
        public bool Not_is_complimentary => !Is_complimentary;

        /// <summary>
        /// آیا سطر زیرمجموعه دارد
        /// </summary>
        public bool Is_child => List_sales_factor_detail_child != null && List_sales_factor_detail_child.Count != 0;

        /// <summary>
        /// ارتفاع لیست زیرمجموعه ها: تعداد سطرها ضرب در ارتفاع سطر CustomCell_child
        /// </summary>
        public double Height_childs => List_sales_factor_detail_child == null ? 0 : List_sales_factor_detail_child.Count * Pages.CustomCell_child.Height_row;

        public string Sales_price1_format => Function.StringFormat.SeparatorOfFigures(Sales_price1.ToString());

        public string Sales_price2_format => Function.StringFormat.SeparatorOfFigures(Sales_price2.ToString());

        public string Sum_price_format => Function.StringFormat.SeparatorOfFigures(Sum_price.ToString());
    }
}

using System.Collections.ObjectModel;

namespace DrariVia.Models
{
    /// <summary>
    /// کلاس کالا در صفحه کالا
    /// </summary>
    public class Product
    {
        /// <summary>
        /// نام کالا
        /// </summary>
        public string Name_product { set; get; }

        /// <summary>
        /// موجودی کالا
        /// </summary>
        public double Inventory { set; get; }

        /// <summary>
        /// آیا کالا وزنی است
        /// </summary>
        public bool Is_weight { set; get; }

        /// <summary>
        /// حداکثر سفارش
        /// </summary>
        public double Max_order { set; get; }

        /// <summary>
        /// گام تغییر تعداد سفارش
        /// </summary>
        public double Step_order { set; get; }

        /// <summary>
        /// تعداد کالا در سبد خرید فعلی مشتری
        /// </summary>
        public double Sales_factor_amount { set; get; }

        /// <summary>
        /// قیمت اول کالا
        /// </summary>
        public double Sales_price1 { set; get; }

        /// <summary>
        /// قیمت دوم کالا
        /// </summary>
        public double Sales_price2 { set; get; }

        /// <summary>
        /// درصد تخفیف
        /// </summary>
        public int Sales_discount_percent { set; get; }

        /// <summary>
        /// سبدهای کالا
        /// </summary>
        public ObservableCollection<Product_basket> List_product_basket { set; get; }

        /// <summary>
        /// تشویقی های کالا
        /// </summary>
        public ObservableCollection<Product_complimentary> List_product_complimentary { set; get; }

        /// <summary>
        /// توضیحات کالا
        /// </summary>
        public ObservableCollection<Product_description> List_product_description { set; get; }

        /// <summary>
        /// تصاویر کالا
        /// </summary>
        public ObservableCollection<Product_pic> List_product_pic { set; get; }

        /// <summary>
        /// قیمت اول قالب بندی شده
        /// </summary>
        public string Sales_price1_format => Function.StringFormat.SeparatorOfFigures(Sales_price1.ToString());

        /// <summary>
        /// قیمت دوم قالب بندی شده
        /// </summary>
        public string Sales_price2_format => Function.StringFormat.SeparatorOfFigures(Sales_price2.ToString());

        /// <summary>
        /// درصد تخفیف برای نمایش، خالی وقتی تخفیف ندارد
        /// </summary>
        public string Sales_discount_percent_format => Sales_discount_percent == 0 ? "" : Sales_discount_percent + "%";
    }
}

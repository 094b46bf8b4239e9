namespace DrariVia.Models
{
    /// <summary>
    /// کلاس لیست کالاها
    /// </summary>
    public  class  Product_list
    {
        /// <summary>
        /// کلید اصلی
        /// </summary>
        public int Pkey { get; set; }

        /// <summary>
        /// نام کالا
        /// </summary>
        public string Name_product { set; get; }
        /// <summary>
        /// بارکد کالا
        /// </summary>
        public string Barcode { set; get; }
        /// <summary>
        /// آدرس تصویر مرتبط به کالا
        /// </summary>
        public string Address_pic { set; get; }
        /// <summary>
        /// قیمت اول کالا
        /// </summary>
        public double Sales_price1 { set; get; }
        /// <summary>
        /// قیمت دوم کالا
        /// </summary>
        public double Sales_price2 { set; get; }
        /// <summary>
        /// تخفیف در صورت وجود برای کالا
        /// </summary>
        public int Sales_discount_percent { set; get; }
        /// <summary>
        /// آیا کالا موجودی دارد یا ندارد
        /// </summary>
        public bool Has_inventory { get; set; }
        /// <summary>
        /// آیا برای کالا تشویقی در این لحظه منظور شده است یا خیر
        /// </summary>
        public bool Has_complimentary { set; get; }
        /// <summary>
        /// توضیحات کالا
        /// </summary>
        public string Comment { set; get; }

        /// <summary>
        /// آیا کالا تخفیف دارد
        /// </summary>
        public bool Has_discount => Sales_discount_percent != 0;
        /// <summary>
        /// آیا کالا موجودی ندارد
        /// </summary>
        public bool Not_has_inventory => !Has_inventory;
        /// <summary>
        /// درصد تخفیف برای نمایش، مثلا 15%
        /// </summary>
        public string Sales_discount_percent_format => Sales_discount_percent == 0 ? "" : Sales_discount_percent + "%";
        /// <summary>
        /// قیمت اول قالب بندی شده
        /// </summary>
        public string Sales_price1_format => Function.StringFormat.SeparatorOfFigures(Sales_price1.ToString());
        /// <summary>
        /// قیمت دوم قالب بندی شده
        /// </summary>
        public string Sales_price2_format => Function.StringFormat.SeparatorOfFigures(Sales_price2.ToString());
    }
}

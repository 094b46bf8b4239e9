namespace DrariVia.Models
{
    /// <summary>
    /// کلاس یک جزء از بخش صفحه اصلی
    /// </summary>
    public class Page_home_object_detail
    {
        /// <summary>
        /// کلید اصلی
        /// </summary>
        public int Pkey { set; get; }

        /// <summary>
        /// کلید اصلی و کلید بخش به صورت "pkey,pk_header"
        /// </summary>
        public string Pkey_pk_header { set; get; }

        /// <summary>
        /// کلید مقصد: گروه، مجموعه و یا کالا
        /// </summary>
        public int Pk_set { set; get; }

        /// <summary>
        /// آدرس تصویر
        /// </summary>
        public string Address_pic { set; get; }

        /// <summary>
        /// ترتیب نمایش
        /// </summary>
        public int Capacity { set; get; }

        /// <summary>
        /// ارتفاع
        /// </summary>
        public int Heghit { set; get; }

        /// <summary>
        /// عرض
        /// </summary>
        public int Width { set; get; }

        /// <summary>
        /// نام نمایشی
        /// </summary>
        public string Name_item_desing { set; get; }

        /// <summary>
        /// نوع نمایش: 0 تصویر، 1 لیست کالا، 2 کالا، 3 آدرس سایت
        /// </summary>
        public int Type_view { set; get; }

        /// <summary>
        /// درصد تخفیف
        /// </summary>
        public int Sales_discount_percent { set; get; }

        /// <summary>
        /// قیمت اول قالب بندی شده
        /// </summary>
        public string Sales_price1_format { set; get; }

        /// <summary>
        /// قیمت دوم قالب بندی شده
        /// </summary>
        public string Sales_price2_format { set; get; }

        /// <summary>
        /// آیا تشویقی دارد
        /// </summary>
        public bool Has_complimentary { set; get; }

        /// <summary>
        /// توضیحات تشویقی
        /// </summary>
        public string Comment_complimentary { set; get; }

        /// <summary>
        /// آیا تخفیف دارد
        /// </summary>
        public bool Has_percent => Sales_discount_percent != 0;

        /// <summary>
        /// درصد تخفیف برای نمایش، مثلا 15%
        /// </summary>
        public string Sales_discount_percent_format => Sales_discount_percent == 0 ? "" : Sales_discount_percent + "%";
    }
}

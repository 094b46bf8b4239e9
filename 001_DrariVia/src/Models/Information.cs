using System.Collections.ObjectModel;

namespace DrariVia.Models
{
    /// <summary>
    /// کلاس اطلاعات مشتری و سبد خرید که با صفحه اصلی دریافت می شود
    /// </summary>
    public class Information
    {
        /// <summary>
        /// تعداد سطرهای سبد خرید
        /// </summary>
        public double Count_sales_factor { set; get; }

        /// <summary>
        /// جمع مبالغ سبد خرید
        /// </summary>
        public double Sum_sales_factor { set; get; }

        /// <summary>
        /// آیا حساب کاربری مشتری فعال است
        /// </summary>
        public bool Is_active { set; get; }

        /// <summary>
        /// آیا مشتری ثبت نام کرده است
        /// </summary>
        public bool Is_register { set; get; }

        /// <summary>
        /// موبایل مشتری
        /// </summary>
        public string Mobile { set; get; }

        /// <summary>
        /// نام و نام خانوادگی مشتری
        /// </summary>
        public string NameFamily_customer { set; get; }

        /// <summary>
        /// بخش های صفحه اصلی
        /// </summary>
        public ObservableCollection<Page_home_collection> list_page_home_collection { set; get; } = new ObservableCollection<Page_home_collection>();
    }
}

namespace DrariVia.Models
{
    /// <summary>
    /// کلاسی برای فاکتور نمایشی و پیش و سفارش و غیره
    /// </summary>
    public class SalesFactor
    {
        /// <summary>
        /// Both dates are strings, so they are not parsed or checked here and compare as text.
        /// Status_code and Payment_type sit beside their name strings, but nothing keeps each code
        /// in step with its name. Sums are doubles, so totals can carry rounding error.
        /// </summary>
        public int Pkey { set; get; }
        /// <summary>
        /// تاریخ تحویل فاکتور
        /// </summary>
        public string  Date_delivery { set; get; }
        /// <summary>
        /// کد وضعیت فاکتور
        /// </summary>
        public short Status_code { set; get; }
        /// <summary>
        /// نام وضعیت فاکتور
        /// </summary>
        public string Status_name { set; get; }
        /// <summary>
        /// مبلغ فاکتور
        /// </summary>
        public double Sum_price { set; get; }
        /// <summary>
        /// کد نوع پرداخت
        /// </summary>
        public short Payment_type { set; get; }
        /// <summary>
        /// نام شیوه پرداخت
        /// </summary>
        public string Payment_name { set; get; }
        /// <summary>
        /// شماره فاکتور
        /// </summary>
        public int Sales_factor_number { get; set; }  
        /// <summary>
        /// تاریخ فاکتور
        /// </summary>
        public string Date_sales_factor { set; get; }
        /// <summary>
        /// موبایل تحویل گیرنده
        /// </summary>
        public string Mobile { set; get; }
        /// <summary>
        /// نام تحویل گیرنده
        /// </summary>
        public string Name_transferee { set; get; }
        /// <summary>
        /// آدرس تحویل گیرنده
        /// </summary>
        public string Address { set; get; }
        /// <summary>
        /// کد پستی تحویل گیرنده
        /// </summary>
        public string Postal_code { set; get; }
        /// <summary>
        /// شماره تلفت تحویل گیرنده
        /// </summary>
        public string Tell { set; get; }
        /// <summary>
        /// جمع مبالغ تخفیف
        /// </summary>
        public double Sum_price_discount { set; get; }

        /// <summary>
        /// مبلغ فاکتور قالب بندی شده
        /// </summary>
        public string Sum_price_format => Function.StringFormat.SeparatorOfFigures(Sum_price.ToString());
        /// <summary>
        /// جمع مبالغ تخفیف قالب بندی شده
        /// </summary>
        public string Sum_price_discount_format => Function.StringFormat.SeparatorOfFigures(Sum_price_discount.ToString());
    }
}

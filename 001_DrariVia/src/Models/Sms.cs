namespace DrariVia.Models
{
    /// <summary>
    /// کلاس پیام ارتباط مستقیم
    /// </summary>
    public class Sms
    {
        /// <summary>
        /// کلید اصلی پیام
        /// </summary>
        public int Pkey { get; set; }

        /// <summary>
        /// متن پیام
        /// </summary>
        public string Body { get; set; }
        /// <summary>
        /// عتوان پیام
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// آیا پیام دارای اولویت بالا استف
        /// </summary>
        public bool Is_priority { set; get; }
        /// <summary>
        /// آیا پیام خوانده شده است یا خیر
        /// در صورت مشخص نمودن این فیلد به عنوان فیلد خوانده شده نباید
        /// سرویس مورد نظر این رکورد را در جواب امار ها محاسبه کند
        /// </summary>
        public bool Is_read { get; set; }
    }
}

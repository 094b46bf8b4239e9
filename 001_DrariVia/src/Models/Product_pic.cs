namespace DrariVia.Models
{
    /// <summary>
    /// کلاسی برای تصاویر کالا
    /// </summary>
    public class Product_pic
    {
        /// <summary>
        /// آدرس تصویر
        /// </summary>
        public string Address_pic { set; get; }

        /// <summary>
        /// ترتیب نمایش تصاویر کالا
        /// </summary>
        public int Capacity_pic { set; get; }
    }
}

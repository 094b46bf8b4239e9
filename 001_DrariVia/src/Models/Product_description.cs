namespace DrariVia.Models
{
    /// <summary>
    /// مدلی از کلاس توضیحات کالا
    /// </summary>
    public class Product_description
    {
        /// <summary>
        /// عنوان برای توضیحات کالا
        /// </summary>
        public string Titr_description { set; get; }

        /// <summary>
        /// متن توضیحات محصول
        /// </summary>
        public string Body_description { set; get; }

        /// <summary>
        /// ترتیب نمایش توضیحات
        /// </summary>
        public int Capacity_description { set; get; }
    }
}

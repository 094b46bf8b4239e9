namespace DrariVia.Models
{
    /// <summary>
    /// کلاس گروه کالا
    /// </summary>
    public class GroupProduct
    {
        /// <summary>
        /// کلید اصلی
        /// </summary>
        public int Pkey { set; get; }

        /// <summary>
        /// کلید گروه بالاتر، صفر برای گروه های اصلی
        /// </summary>
        public int Pk_parent { set; get; }

        /// <summary>
        /// نام گروه
        /// </summary>
        public string Name_group { set; get; }

        /// <summary>
        /// آدرس تصویر گروه
        /// </summary>
        public string Address_picture { set; get; }

        /// <summary>
        /// آیا گروه زیرگروه ندارد
        /// </summary>
        public bool Not_has_next_level { set; get; }
    }
}

namespace DrariVia.Models
{
    /// <summary>
    /// کلاس آدرس مشتری
    /// </summary>
    public class CustomerAddress
    {
        /// <summary>
        /// کلید اصلی
        /// </summary>
        public int Pkey { set; get; }

        /// <summary>
        /// کلید شهر
        /// </summary>
        public int Pk_city_state { set; get; }

        /// <summary>
        /// نام کامل استان و شهر
        /// </summary>
        public string Name_compelet_city_state { set; get; }

        /// <summary>
        /// تحویل گیرنده
        /// </summary>
        public string Transferee { set; get; }

        /// <summary>
        /// موبایل تحویل گیرنده
        /// </summary>
        public string Mobile { set; get; }

        /// <summary>
        /// پیش شماره تلفن ثابت
        /// </summary>
        public string Area_code { set; get; }

        /// <summary>
        /// تلفن ثابت
        /// </summary>
        public string Phone { set; get; }

        /// <summary>
        /// کد پستی
        /// </summary>
        public string Postal_code { set; get; }

        /// <summary>
        /// آدرس پستی
        /// </summary>
        public string Address { set; get; }

        /// <summary>
        /// آیا دکمه انتخاب آدرس نمایش داده شود
        /// </summary>
        public bool Is_select { set; get; }

        /// <summary>
        /// تلفن ثابت با پیش شماره، مثلا 031-12345678
        /// </summary>
        public string Phone_complete => string.IsNullOrEmpty(Phone) ? "" : Area_code + "-" + Phone;

        /// <summary>
        /// آدرس کامل با استان و شهر و کد پستی
        /// </summary>
        public string Address_complete => Name_compelet_city_state + "، " + Address + (string.IsNullOrEmpty(Postal_code) ? "" : "، کد پستی " + Postal_code);
    }
}

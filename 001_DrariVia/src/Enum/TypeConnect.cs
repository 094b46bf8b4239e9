namespace DrariVia.Enum
{
    /// <summary>
    /// درخواستی که پس از بسته شدن پیغام عدم اتصال به سرور دوباره اجرا می شود
    /// </summary>
    public enum TypeConnect
    {
        /// <summary>
        /// بدون تکرار
        /// </summary>
        None,
        /// <summary>
        /// دریافت اطلاعات
        /// </summary>
        Received,
        /// <summary>
        /// دریافت دوم صفحه
        /// </summary>
        Received2,
        /// <summary>
        /// ارسال اطلاعات
        /// </summary>
        Send,
        /// <summary>
        /// ارسال دوم صفحه
        /// </summary>
        Send2,
        /// <summary>
        /// حذف اطلاعات
        /// </summary>
        Delete
    }
}

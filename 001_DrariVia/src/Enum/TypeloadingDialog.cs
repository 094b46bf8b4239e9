namespace DrariVia.Enum
{
    /// <summary>
    /// نوع پیغام در حال انجام
    /// </summary>
    public enum TypeloadingDialog
    {
        /// <summary>
        /// در حال دریافت اطلاعات
        /// </summary>
        Received,
        /// <summary>
        /// در حال حذف اطلاعات
        /// </summary>
        Delete,
        /// <summary>
        /// در حال ثبت اطلاعات
        /// </summary>
        Register,
        /// <summary>
        /// در حال بروزرسانی اطلاعات
        /// </summary>
        Update
    }
}

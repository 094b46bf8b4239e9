namespace DrariVia.Enum
{
    /// <summary>
    /// کاربرد کد تاییدی که با پیامک ارسال شده است
    /// </summary>
    public enum TypeSms
    {
        /// <summary>
        /// ثبت نام مشتری
        /// </summary>
        Register,
        /// <summary>
        /// تغییر رمز عبور
        /// </summary>
        ChangePass
    }
}

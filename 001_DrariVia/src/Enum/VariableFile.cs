namespace DrariVia.Enum
{
    /// <summary>
    /// متغیرهایی که در فایل برنامه ذخیره و خوانده می شوند
    /// </summary>
    public enum VariableFile
    {
        /// <summary>
        /// کلید مشتری
        /// </summary>
        Pk_customer,
        /// <summary>
        /// کلید فاکتور موقت
        /// </summary>
        Pk_sales_factor_interim
    }
}

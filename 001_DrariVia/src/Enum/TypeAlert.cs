namespace DrariVia.Enum
{
    /// <summary>
    /// نوع صفحه پیغام
    /// </summary>
    public enum TypeAlert
    {
        /// <summary>
        /// هشدار با دکمه تایید
        /// </summary>
        Warning,
        /// <summary>
        /// سوال با دکمه های بلی و خیر
        /// </summary>
        Question
    }
}

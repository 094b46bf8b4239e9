namespace DrariVia.Models
{
    /// <summary>
    /// کلاسی برای اسرول نشسته و یا درست
    /// </summary>
    public class Roll
    {
        /// <summary>
        /// Header and Body are plain strings, and nothing here keeps either from being null.
        /// </summary>
        public string Header { get; set; }
        public string Body { get; set; }
    }
}

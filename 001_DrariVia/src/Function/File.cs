using DrariVia.Enum;
using Xamarin.Forms;

namespace DrariVia.Function
{
    /// <summary>
    /// کلاسی برای متدهای ذخیره سازی و خواندن فایل
    /// </summary>
    public static class File
    {
        /// <summary>
        /// متدی برای ذخیره سازی
        /// </summary>
        /// <param name="VariableFile">متغیری که قرار است مقدار دهی شود</param>
        /// <param name="value">مقدار دهی شود</param>
        public static void WriteToFile(VariableFile VariableFile, string value)
        {
            // Application.Current must already exist, or this line throws. Enum values without a
            // case are silently ignored. Properties are persisted only when the app saves them, so
            // a crash before that save loses this write.
            switch (VariableFile)
            {
                case VariableFile.Pk_customer:
                    Xamarin.Forms.Application.Current.Properties["pk_customer"] = value;
                    break;
                case VariableFile.Pk_sales_factor_interim:
                    // This key must match the one in ReadFromFile exactly, or the stored value is
                    // never found.
                    Xamarin.Forms.Application.Current.Properties["pk_sales_factor_movaghat"] = value;
                    break;
            }
        }

        /// <summary>
        /// متدی برای خواندن فایل
        /// </summary>
        /// <param name="VariableFile">متغیری که میخواهید مقدار بگیرید</param>
        /// <returns></returns>
        public static string ReadFromFile(VariableFile VariableFile)
        {
            switch (VariableFile)
            {
                case VariableFile.Pk_customer:
                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("pk_customer")){
                        // Because of "as string", a stored value that is not a string comes back
                        // as null, not "0".
                        return Xamarin.Forms.Application.Current.Properties["pk_customer"] as string;
                    }
                    else
                    {
                        // A missing key reads as "0", which callers cannot tell apart from a
                        // stored "0".
                        return "0";
                    }
                case VariableFile.Pk_sales_factor_interim:
                    if (Xamarin.Forms.Application.Current.Properties.ContainsKey("pk_sales_factor_movaghat"))
                    {
                        return Xamarin.Forms.Application.Current.Properties["pk_sales_factor_movaghat"] as string;
                    }
                    else
                    {
                        return "0";
                    }
            }
            // This is reached only for enum values without a case. It returns empty, unlike the
            // "0" default for the known keys.
            return "";
        }
    }
}

using System.Text;

namespace DrariVia.Function
{
    /// <summary>
    /// کلاسی برای قالب بندی رشته ها
    /// </summary>
    public static class StringFormat
    {
        /// <summary>
        /// جدا کردن سه رقم سه رقم اعداد
        /// </summary>
        /// <param name="number">عدد به صورت رشته</param>
        /// <returns>"1250000" gives "1,250,000"</returns>
        public static string SeparatorOfFigures(string number)
        {
            // A leading minus and anything after the whole digits (the decimal part) are kept as
            // they are; only the whole digits are grouped.
            int start = number.StartsWith("-") ? 1 : 0;
            int end = start;
            while (end < number.Length && char.IsDigit(number[end]))
            {
                end++;
            }
            string digits = number.Substring(start, end - start);
            StringBuilder result = new StringBuilder();
            for (int i = 0; i < digits.Length; i++)
            {
                if (i > 0 && (digits.Length - i) % 3 == 0)
                {
                    result.Append(',');
                }
                result.Append(digits[i]);
            }
            return number.Substring(0, start) + result + number.Substring(end);
        }
    }
}

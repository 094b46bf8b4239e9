using System;
using System.Collections.ObjectModel;
using System.Globalization;

namespace DrariVia.Function
{
    /// <summary>
    /// کلاسی برای تاریخ هجری شمسی
    /// </summary>
    public static class Date
    {
        private static readonly string[] _name_month =
        {
            "فروردین", "اردیبهشت", "خرداد", "تیر", "مرداد", "شهریور",
            "مهر", "آبان", "آذر", "دی", "بهمن", "اسفند"
        };

        /// <summary>
        /// لیست سال ها از سال شروع تا سال جاری
        /// </summary>
        /// <param name="start">سال شروع</param>
        public static ObservableCollection<string> ListYear(int start)
        {
            ObservableCollection<string> list_year = new ObservableCollection<string>();
            int year_now = new PersianCalendar().GetYear(DateTime.Now);
            for (int year = start; year <= year_now; year++)
            {
                list_year.Add(year.ToString());
            }
            return list_year;
        }

        /// <summary>
        /// لیست نام ماه ها، ماه اول در ایندکس صفر
        /// </summary>
        public static ObservableCollection<string> ListMonth()
        {
            return new ObservableCollection<string>(_name_month);
        }

        /// <summary>
        /// نام ماه
        /// </summary>
        /// <param name="month">شماره ماه از 1 تا 12</param>
        public static string NameMonth(int month)
        {
            return _name_month[month - 1];
        }

        /// <summary>
        /// لیست روزهای ماه در سال جاری به صورت دو رقمی
        /// </summary>
        /// <param name="month">شماره ماه از 1 تا 12</param>
        public static ObservableCollection<string> ListDay(int month)
        {
            PersianCalendar persianCalendar = new PersianCalendar();
            // Esfand has 30 days in a leap year and 29 otherwise, so the current year decides.
            int count_day = persianCalendar.GetDaysInMonth(persianCalendar.GetYear(DateTime.Now), month);
            ObservableCollection<string> list_day = new ObservableCollection<string>();
            for (int day = 1; day <= count_day; day++)
            {
                list_day.Add(FormatNumberLenght(day, 2));
            }
            return list_day;
        }

        /// <summary>
        /// عدد با صفر در سمت چپ به طول داده شده، مثلا 5 با طول 2 می شود 05
        /// </summary>
        public static string FormatNumberLenght(int number, int lenght)
        {
            return number.ToString().PadLeft(lenght, '0');
        }
    }
}

using System;
using System.Collections.Generic;
using System.Net.Http;
using DrariVia.Models;

namespace DrariVia.Function
{
    /// <summary>
    /// متغیرهای عمومی برنامه
    /// </summary>
    public static class StaticVariable
    {
        /// <summary>
        /// آدرس وب سرویس، هر درخواست نام سرویس را به انتهای آن اضافه می کند.
        /// A setting: the environment variable DRARIVIA_ADDRESS_API, else this machine.
        /// </summary>
        public static string AddressApi = Environment.GetEnvironmentVariable("DRARIVIA_ADDRESS_API") ?? "http://127.0.0.1:5080/api/";

        /// <summary>
        /// آدرس سایت فروشگاه که صفحه پرداخت اینترنتی در آن است.
        /// A setting: the environment variable DRARIVIA_ADDRESS_SITE, else this machine.
        /// </summary>
        public static string addressSite = Environment.GetEnvironmentVariable("DRARIVIA_ADDRESS_SITE") ?? "http://127.0.0.1:5080/";

        /// <summary>
        /// یک کلاینت برای همه درخواست های برنامه
        /// </summary>
        public static HttpClient client = new HttpClient();

        /// <summary>
        /// کلید کالکشن فروشگاه
        /// </summary>
        public static int pk_collection = 1;

        /// <summary>
        /// کلید کالکشن اصلی که گروه های کالا از آن خوانده می شوند
        /// </summary>
        public static int pk_collection_parent = 1;

        /// <summary>
        /// گروه های کالا که یک بار دریافت می شوند
        /// </summary>
        public static List<GroupProduct> list_group_product = new List<GroupProduct>();

        /// <summary>
        /// عرض صفحه نمایش.
        /// In device-independent units; the Android head may set the real width at start.
        /// </summary>
        public static int widthScreen = 375;

        /// <summary>
        /// نام برنامه
        /// </summary>
        public static string name_app = "DrariVia";

        /// <summary>
        /// اولین سال فهرست سال تولد (هجری شمسی)
        /// </summary>
        public static int year_brithDay_start = 1300;

        /// <summary>
        /// اطلاعات مشتری و سبد خرید
        /// </summary>
        public static Models.Information Information = new Models.Information();

        /// <summary>
        /// پاک کردن اطلاعات مشتری هنگام خروج از حساب کاربری
        /// </summary>
        public static void ClearInformation()
        {
            Information = new Models.Information();
        }
    }
}

using System.Collections.ObjectModel;

namespace DrariVia.Models
{
    /// <summary>
    /// کلاسی به اسم کالکشن فاکتور که فاکتورهای موجود اعم از فاکتور های موقت و یا در صف ارسال در این کلاس قارا میگیرند
    /// </summary>
    public class SalesFactorCollection
    {
        /// <summary>
        /// Newtonsoft.Json matches names case-insensitively when reading, so this lowercase name
        /// still binds, but it is written out exactly as spelled.
        /// </summary>
        public int pk_collection { set; get; }

        public string Name_collection { set; get; }

        /// <summary>
        /// No initializer, so this is null until assigned or deserialized. The count and sum fields
        /// below are stored values, not computed from this list, so they can disagree with it.
        /// </summary>
        public ObservableCollection<SalesFactor> List_sales_factor { set; get; }

        /// <summary>
        /// تعداد فاکتورهای پیش فاکتور
        /// </summary>
        public int Count_sales_factor { set; get; }

        /// <summary>
        /// جمع مبالغ در فاکتور پیش فاکتور
        /// </summary>
        public double Sum_sales_factor { set; get; }

        /// <summary>
        /// تعدا فاکتورهای سفارش
        /// </summary>
        public int Count_sales_factor_order { set; get; }

        /// <summary>
        /// جمع مبالغ فاکتورهای سفارش
        /// </summary>
        public double Sum_sales_factor_order { set; get; }

        /// <summary>
        /// تعداد فاکتورهای ارسال سفارش
        /// </summary>
        public int Count_sales_factor_send_order { set; get; }

        /// <summary>
        /// جمع مبالغ فاکتورهای ارسال سفارش
        /// </summary>
        public double Sum_sales_factor_send_order { set; get; }

        /// <summary>
        /// تعداد فاکتورهای در حال ارسال
        /// </summary>
        public int Count_sales_factor_order_delivery { set; get; }

        /// <summary>
        /// جمع فاکتورهای در حال ارسال
        /// </summary>
        public double Sum_sales_factor_order_delivery { set; get; }

        /// <summary>
        /// تعداد فاکتورهای کنسل شده
        /// </summary>
        public int Count_sales_factor_order_cancellation { set; get; }

        /// <summary>
        /// جمع فاکتورهای کنسل شده
        /// </summary>
        public double Sum_sales_factor_order_cancellation { set; get; }

        /// <summary>
        /// جمع مبالغ فاکتورهای سفارش قالب بندی شده
        /// </summary>
        public string Sum_sales_factor_order_format => Function.StringFormat.SeparatorOfFigures(Sum_sales_factor_order.ToString());

        /// <summary>
        /// جمع فاکتورهای در حال ارسال قالب بندی شده
        /// </summary>
        public string Sum_sales_factor_order_delivery_format => Function.StringFormat.SeparatorOfFigures(Sum_sales_factor_order_delivery.ToString());

        /// <summary>
        /// جمع فاکتورهای کنسل شده قالب بندی شده
        /// </summary>
        public string Sum_sales_factor_order_cancellation_format => Function.StringFormat.SeparatorOfFigures(Sum_sales_factor_order_cancellation.ToString());
    }
}

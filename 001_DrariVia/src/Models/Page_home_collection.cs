using System.Collections.ObjectModel;

namespace DrariVia.Models
{
    /// <summary>
    /// کلاس یک بخش از صفحه اصلی
    /// </summary>
    public class Page_home_collection
    {
        /// <summary>
        /// کلید اصلی
        /// </summary>
        public int Pkey { set; get; }

        /// <summary>
        /// ترتیب نمایش بخش
        /// </summary>
        public int Capacity { set; get; }

        /// <summary>
        /// نوع طراحی بخش: 0 اسلاید، 1 گروه ها، 2 محصولات، 3 تصویر، 4 محصولات ویژه
        /// </summary>
        public int Type_desing { set; get; }

        /// <summary>
        /// نوع نمایش بخش
        /// </summary>
        public int Type_view { set; get; }

        /// <summary>
        /// عرض بخش
        /// </summary>
        public int Width { set; get; }

        /// <summary>
        /// ارتفاع بخش
        /// </summary>
        public int Height { set; get; }

        /// <summary>
        /// اجزای بخش
        /// </summary>
        public ObservableCollection<Page_home_object_detail> List_page_home_object_detail { set; get; }
    }
}

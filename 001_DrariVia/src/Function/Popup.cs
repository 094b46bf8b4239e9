using System;
using System.Net.Http;
using System.Threading.Tasks;
using DrariVia.Enum;
using DrariVia.Pages.Popup;
using Rg.Plugins.Popup.Services;
using XF.Material.Forms.UI.Dialogs;

namespace DrariVia.Function
{
    /// <summary>
    /// کلاسی برای پیغام های عمومی برنامه
    /// </summary>
    public static class Popup
    {
        /// <summary>
        /// The no-connection alert a page built last, handed over by its constructor. Pages build
        /// it and hang their retry handler on its Disappearing just before they call
        /// Message_try_catchAsync, which shows this very instance.
        /// </summary>
        private static PageAlertNoConnection _pageAlertNoConnection;

        /// <summary>
        /// PageAlertNoConnection's constructor hands itself over here.
        /// </summary>
        public static void Set_pageAlertNoConnection(PageAlertNoConnection pageAlertNoConnection)
        {
            _pageAlertNoConnection = pageAlertNoConnection;
        }

        /// <summary>
        /// نمایش پیغام در حال انجام
        /// </summary>
        /// <param name="typeloadingDialog">نوع کار در حال انجام</param>
        /// <returns>The shown dialog; the caller dismisses or disposes it.</returns>
        public static async Task<IMaterialModalPage> Loading_dialogAsync(TypeloadingDialog typeloadingDialog)
        {
            string message = "";
            switch (typeloadingDialog)
            {
                case TypeloadingDialog.Received:
                    message = "در حال دریافت اطلاعات...";
                    break;
                case TypeloadingDialog.Delete:
                    message = "در حال حذف اطلاعات...";
                    break;
                case TypeloadingDialog.Register:
                    message = "در حال ثبت اطلاعات...";
                    break;
                case TypeloadingDialog.Update:
                    message = "در حال بروزرسانی اطلاعات...";
                    break;
            }
            return await MaterialDialog.Instance.LoadingDialogAsync(message);
        }

        /// <summary>
        /// نمایش پیغام خطای درخواست
        /// </summary>
        /// <param name="exception">خطای رخ داده</param>
        /// <returns>
        /// True when the server could not be reached: the no-connection alert is shown, and the
        /// page records what its retry handler repeats when the alert closes. False for any other
        /// error, shown as a warning with its message.
        /// </returns>
        public static async Task<bool> Message_try_catchAsync(Exception exception)
        {
            // Taken whatever the error is, so an alert built for this call is never shown for a
            // later one.
            PageAlertNoConnection pageAlertNoConnection = _pageAlertNoConnection;
            _pageAlertNoConnection = null;

            // No answer from the server: the connection failed, or HttpClient timed out.
            if (exception is HttpRequestException || exception is TaskCanceledException)
            {
                // A page that built none gets a new one, without a retry handler.
                if (pageAlertNoConnection == null)
                {
                    pageAlertNoConnection = new PageAlertNoConnection();
                    _pageAlertNoConnection = null;
                }
                await PopupNavigation.Instance.PushAsync(pageAlertNoConnection);
                return true;
            }

            await PopupNavigation.Instance.PushAsync(new PageAlert(exception.Message, TypeAlert.Warning));
            return false;
        }
    }
}

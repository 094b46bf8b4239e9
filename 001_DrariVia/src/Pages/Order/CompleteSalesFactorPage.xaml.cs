/*
 * Lets a customer finish an order for a chosen delivery address. It loads delivery days, time
 * slots and the allowed payment methods from the server, takes the user's choice of date, time and
 * payment, and posts the order. Choosing a date resets the time slot, so a slot always belongs to
 * the current date. For online payment it opens the browser and sets a flag, so the payment is
 * checked when the page appears again; a confirmed payment or a cash order clears the basket and
 * returns to the main page. A failed request records which call to repeat in _type_connet, which
 * the no-connection alert's Disappearing handler reads.
 */
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Models;
using DrariVia.Pages.Popup;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;
using XF.Material.Forms.UI.Dialogs;
using XamEffects;

namespace DrariVia.Pages.Order
{
[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class CompleteSalesFactorPage : ContentPage
{
    /// <summary>
    /// Primary key of the delivery address, copied from the address row in FillAsync and sent with
    /// the order.
    /// </summary>
    private int _pk_customer_address;
    private CustomerAddress _row_customer_address;
    /// <summary>
    /// Which request to repeat after a connection failure. The catch blocks set it and
    /// PageAlertNoConnection_Disappearing reads it; None repeats nothing.
    /// </summary>
    TypeConnect _type_connet = TypeConnect.None;

    /// <summary>
    /// Delivery days from the Schedule call, each with its own time slots. FillAsync refills it,
    /// and the selection dialogs' indexes point into it.
    /// </summary>
    ObservableCollection<Schedule> _list_schedule = new ObservableCollection<Schedule>();
    /// <summary>
    /// Date_schedule string of the chosen day. Empty means no date is chosen yet, which blocks both
    /// the time picker and RegisterAsync.
    /// </summary>
    string _date_order = "";
    /// <summary>
    /// Key of the chosen time slot. 0 means none is chosen, and RegisterAsync will not send while
    /// it is 0.
    /// </summary>
    int _pk_schedule = 0;
    /// <summary>
    /// Set once an online-payment order is registered, so that coming back from the browser runs
    /// CheckPaymet on Appearing.
    /// </summary>
    bool _is_payment = false;
    /// <summary>
    /// Sales factor key returned by CompleteOrder for online payment. It goes into the payment URL
    /// and into the CheckPayment request.
    /// </summary>
    int pk_sales_factor = 0;
    public CompleteSalesFactorPage(  CustomerAddress Row_customer_address)
    {
        // The address row is stored before FillAsync, which reads it. FillAsync is async void, so
        // the constructor goes on to wire the taps without waiting for the load.
        InitializeComponent();
        // پر کردن اطلاعات آدرس
        _row_customer_address = Row_customer_address;

        // Appearing also fires when the user comes back from the browser opened for online
        // payment.
        this.Appearing += CompleteSalesFactorPage_Appearing;

        FillAsync();
        #region انتخاب تاریخ

        XamEffects.Commands.SetTap(grid_date_order, new Command(async () =>
        {
            // Each day is listed as its name plus its date. The returned index matches the same
            // position in _list_schedule, and -1 means the dialog was dismissed.
            var item = await MaterialDialog.Instance.SelectActionAsync("تاریخ تحویل را انتخاب کنید", _list_schedule.Select(p => p.Name_day + " " + p.Date_schedule).ToList());
            if (item != -1)
            {
                // انتخاب تاریخ
                lbl_date_order.Text = _list_schedule[item].Name_day + " " + _list_schedule[item].Date_schedule;
                // A new date clears the time label and key, so a slot from the previous day can't
                // be sent with the new date.
                lbl_time_order.Text = "ساعت تحویل";
                _pk_schedule = 0;
                _date_order = _list_schedule[item].Date_schedule;
                lbl_error_date_order.Text = "";
            }
        }));
        #endregion

        #region انتخاب زمان ارسال

        XamEffects.Commands.SetTap(grid_time_order, new Command(async () =>
        {
            // Time slots belong to a day, so the picker needs a chosen date first.
            if (string.IsNullOrEmpty(_date_order))
            {
                // نمایش پیغام هشدار
                await PopupNavigation.Instance.PushAsync(new PageAlert("ابتدا تاریخ تحویل را انتخاب کنید", TypeAlert.Warning));
                return;
            }
            // Looks up the chosen day by its date string and expects exactly one day in the list
            // with that date.
            var row_schedule = _list_schedule.Single(p => p.Date_schedule == _date_order);

            // The picked index matches the order of row_schedule.List_scheduleTime.
            var item = await MaterialDialog.Instance.SelectActionAsync("ساعت تحویل را انتخاب کنید", row_schedule.List_scheduleTime.Select(p => p.Time_schedule).ToList());
            if (item != -1)
            {
                // نمایش اطلاعات روز و ساعت انتخاب شده
                lbl_error_time_order.Text = "";
                lbl_time_order.Text = row_schedule.List_scheduleTime[item].Time_schedule;
                // A non-zero key here is what lets RegisterAsync pass its time check.
                _pk_schedule = row_schedule.List_scheduleTime[item].Pk_schedule;
            }
        }));
        #endregion
    }

    private void CompleteSalesFactorPage_Appearing(object sender, EventArgs e)
    {
        // Runs on every appearance, but checks payment only after an online order has been
        // registered on this page instance.
        if (_is_payment)
        {
            // بررسی فاکتور
            CheckPaymet();
        }



    }

    private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
    {
        // Dispatches the retry: Received reloads the page data, Send submits the order again, and
        // Received2 checks the payment again. Any other value does nothing.
        switch (_type_connet)
        {
            case TypeConnect.Received:
                // دریافت اطلاعات از سرور و نمایش در صفحه
                FillAsync();
                break;
            case TypeConnect.Send:
                RegisterAsync();
                break;
            case TypeConnect.Received2:
                // بررسی فاکتور
                CheckPaymet();
                break;
            default:

                break;

        }
    }




    /// <summary>
    /// The two payment radio buttons are kept exclusive by hand: selecting one clears the other.
    /// </summary>
    private void RadioBtn_internet_SelectedChanged(object sender, SelectedChangedEventArgs e)
    {
        if (e.IsSelected == true)
        {
            radioBtn_payment_in_cash.IsSelected = false;
        }
    }

    private void RadioBtn_naghd_SelectedChanged(object sender, SelectedChangedEventArgs e)
    {
        if (e.IsSelected == true)
        {
            radioBtn_payment_internet.IsSelected = false;
        }
    }

    private void btn_register_Clicked(object sender, EventArgs e)
    {
        // Validation and sending both live in RegisterAsync, which is also the target of the Send
        // retry.
        RegisterAsync();
    }

    /// <summary>
    /// Shows the address and the basket sum, then posts the collection key to Schedule. On OK it
    /// sets the payment options, rebuilds _list_schedule and only then shows the register button.
    /// Any other status shows the server's Message and hides the button.
    /// </summary>
    private async void FillAsync()
    {
        using (var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Register))
        {
            try
            {
                // پر کردن آدرس
                lbl_address.Text = _row_customer_address.Address_complete;
                lbl_mobile.Text = _row_customer_address.Mobile;
                lbl_transferee.Text = _row_customer_address.Transferee;
                lbl_phone_complete.Text = _row_customer_address.Phone_complete;
                _pk_customer_address = _row_customer_address.Pkey;
                // نمایش جمع فاکتور
                lbl_sum_sales_factor.Text = "جمع قابل پرداخت " + StringFormat.SeparatorOfFigures(StaticVariable.Information.Sum_sales_factor.ToString()) + " ریال";
                #region تاریخ های قابل سفارش

                // Endpoint name is appended directly to the API base address.
                Uri address = new Uri(string.Format(StaticVariable.AddressApi + "Schedule"));

                var json = new JObject { { "Pkey", StaticVariable.pk_collection }, };
                var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(json), System.Text.Encoding.UTF8, "application/json");
                var response = await StaticVariable.client.PostAsync(address, content);
                var responseContent = response.Content;
                string responseString = await responseContent.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    JObject row_json = JObject.Parse(responseString);
                    // type_payment is a comma-separated pair of flags, cash first and online
                    // second. "1,0" shows only cash; "1,1" shows both and sets each selected in
                    // turn, the online one last.
                    var type_payment = row_json.Value<string>("type_payment");// 1,0
                    var type_payment_arr = type_payment.Split(',');
                    // تنظیم نوع پرداخت
                    radioBtn_payment_in_cash.IsVisible = false;
                    radioBtn_payment_internet.IsVisible = false;
                    if (type_payment_arr[0] == "1")
                    {
                        radioBtn_payment_in_cash.IsVisible = true;
                        radioBtn_payment_in_cash.IsSelected = true;
                    }
                    if (type_payment_arr[1] == "1")
                    {
                        radioBtn_payment_internet.IsVisible = true;
                        radioBtn_payment_internet.IsSelected = true;
                    }

                    // Cleared before filling, so a repeated FillAsync after a retry does not
                    // append duplicate days.
                    _list_schedule.Clear();
                    JArray _list_json_schedule = row_json.Value<JArray>("list_schedule");
                    foreach (JToken obj_schedule in _list_json_schedule)
                    {
                        Schedule row_schedule = new Schedule();
                        row_schedule.List_scheduleTime = new ObservableCollection<ScheduleTime>();
                        // Each day carries its own list_scheduleTime array; every entry becomes a
                        // slot with its key and display time.
                        JArray list_json_scheduleTime = obj_schedule.Value<JArray>("list_scheduleTime");
                        foreach (var obj_scheduleTime in list_json_scheduleTime)
                        {
                            row_schedule.List_scheduleTime.Add(new ScheduleTime()
                            {
                                Pk_schedule = obj_scheduleTime.Value<int>("pk_schedule"),
                                Time_schedule = obj_scheduleTime.Value<string>("time_schedule")
                            });

                        }
                        row_schedule.Date_schedule = obj_schedule.Value<string>("date_schedule");
                        row_schedule.Name_day = obj_schedule.Value<string>("name_day");
                        // number_day is read as a short alongside the day's date and name.
                        row_schedule.Number_day = obj_schedule.Value<short>("number_day");
                        _list_schedule.Add(row_schedule);
                    }
                    await loadingDialog.DismissAsync();
                    // The register button appears only after a successful schedule load, so an
                    // order can't be started without days to choose from.
                    btn_register.IsVisible = true;
                }
                else
                {
                    // بستن لودینگ
                    await loadingDialog.DismissAsync();
                    // نمایش پیغام
                    JObject obj = JObject.Parse(responseString);
                    // Error replies are expected to carry a JSON body with a Message field, which
                    // is shown as a warning.
                    await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));
                    btn_register.IsVisible = false;

                }
                #endregion
                content.Dispose();
                response.Dispose();
                responseContent.Dispose();
            }
            catch (Exception ex)
            {
                // Any failure in the block ends here, including network and parsing errors. The
                // loading dialog is dismissed and a no-connection alert is created with the retry
                // handler attached.
                await loadingDialog.DismissAsync();
                PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
                // نمایش پیام عدم اتصال به اینترنت
                // The retry type is set only if the user asked to retry; otherwise the alert's
                // Disappearing finds the earlier value.
                if (await Function.Popup.Message_try_catchAsync(ex))
                {
                    _type_connet = TypeConnect.Received;
                }
            }

        }
    }

    /// <summary>
    /// Checks the account is active, a date is chosen and a time is chosen, in that order. Each
    /// failed check shows its message and returns before any network call.
    /// </summary>
    private async void RegisterAsync()
    {
        // بررسی اکانت کاربر غیر فعال
        if (StaticVariable.Information.Is_active == false)
        {
            await PopupNavigation.Instance.PushAsync(new PageAlert("حساب کاربری شما غیرفعال شده است", TypeAlert.Warning));
            return;
        }



        if (string.IsNullOrEmpty(_date_order))
        {
            // نمایش پیغام تاریخ
            lbl_error_date_order.Text = "تاریخ تحویل را انتخاب کنید";
            return;
        }
        if (_pk_schedule == 0)
        {
            // نمایش در خواست زمان 
            lbl_error_time_order.Text = "ساعت تحویل را انتخاب کنید";
            return;
        }

        // Unlike FillAsync, this loading dialog is not in a using block. It is dismissed
        // explicitly on both the response path and the catch path.
        var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Register);
        try
        {
            #region ارسال به سرور
            Uri address = new Uri(string.Format(StaticVariable.AddressApi + "CompleteOrder"));
            // payment_type 0 means online and 1 means cash on delivery. It stays 0 unless the cash
            // radio button is selected.
            short payment_type = 0;// پرداخت انلاین
            if (radioBtn_payment_in_cash.IsSelected == true)
            {
               payment_type = 1;// پرداخت در محل
            }
            // The customer key is read from a stored file value and converted to int; a value that
            // isn't numeric throws into the catch below.
            int pk_customer = Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer));
                var json = new JObject {
                {"pk_customer",pk_customer},
                {"pk_collection", StaticVariable.pk_collection},
                {"pk_schedule",_pk_schedule},
                {"pk_customer_address", _pk_customer_address},
                {"payment_type",payment_type },
                {"date_delivery",_date_order},
            };
            var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(json), System.Text.Encoding.UTF8, "application/json");
            var response = await StaticVariable.client.PostAsync(address, content);
            var responseContent = response.Content;
            string responseString = await responseContent.ReadAsStringAsync();
            // The dialog is closed before any branch, so the browser or alert opens without it.
            await loadingDialog.DismissAsync();
            if (response.StatusCode == HttpStatusCode.OK)
            {
                if (radioBtn_payment_internet.IsSelected == true)
                {
                    // For online payment the OK body is the bare sales factor key as text. For
                    // example "125" gives 125, which builds payment/?pkey=125 on addressSite.
                    pk_sales_factor = Convert.ToInt32(responseString);
                    // Set before the browser opens, so the Appearing handler checks the payment
                    // when the user returns.
                    _is_payment = true;
                   
                    try
                    {
                        // نمایش روش پرداخت انلاین
                        await Browser.OpenAsync(string.Format("{0}payment/?pkey={1}", StaticVariable.addressSite, pk_sales_factor), BrowserLaunchMode.SystemPreferred);
                    }
                    catch (System.Exception ex)
                    {
                        PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                        // نمایش پیام عدم اتصال به اینترنت
                        await Function.Popup.Message_try_catchAsync(ex);
                    }
                }
                else
                {
                    // Cash orders need no payment check and go straight to the main page.
                    GotoMainPageAsync();
                }

            }
            else
            {
                // نمایش پیغام
                JObject obj = JObject.Parse(responseString);
                // A non-OK reply leaves the user on this page with the server's message, so the
                // order can be sent again.
                await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));
            }

            content.Dispose();
            response.Dispose();
            responseContent.Dispose();
            #endregion

        }
        catch (Exception ex)
        {
            await loadingDialog.DismissAsync();
            PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
            pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
            // نمایش پیام عدم اتصال به اینترنت
            if (await Function.Popup.Message_try_catchAsync(ex))
            {
                // Send makes the alert's dismissal call RegisterAsync again with the current
                // selections.
                _type_connet = TypeConnect.Send;
            }
        }
    }

    private async void CheckPaymet()
    {

        // Posts the stored sales factor key to CheckPayment. An OK body that reads true goes to
        // the main page; false keeps the user here with no message.
        using (var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received))
        {
            try
            {
                #region بررسی فاکتور
                Uri address = new Uri(string.Format(StaticVariable.AddressApi + "CheckPayment"));

                var json = new JObject { { "Pkey", pk_sales_factor } };
                var content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(json), System.Text.Encoding.UTF8, "application/json");
                var response = await StaticVariable.client.PostAsync(address, content);
                var responseContent = response.Content;
                string responseString = await responseContent.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    await loadingDialog.DismissAsync();
                    // The OK body is a bare boolean as text, such as "true" or "false".
                    if (Convert.ToBoolean(responseString))
                    {
                        // رفتن به صفحه اصلی
                        GotoMainPageAsync();
                    }

                }
                else
                {
                    await loadingDialog.DismissAsync();
                    // نمایش پیغام
                    JObject obj = JObject.Parse(responseString);
                    await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));

                }
                #endregion
                content.Dispose();
                response.Dispose();
                responseContent.Dispose();
            }
            catch (Exception ex)
            {
                await loadingDialog.DismissAsync();
                PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
                // نمایش پیام عدم اتصال به اینترنت
                if (await Function.Popup.Message_try_catchAsync(ex))
                {
                    // Received2 makes the alert's dismissal call CheckPaymet again.
                    _type_connet = TypeConnect.Received2;
                }
            }

        }
    }

    /// <summary>
    /// Called after a cash order or a confirmed online payment. It resets the basket count and sum
    /// before leaving, so the new main page starts with an empty basket.
    /// </summary>
    private async void GotoMainPageAsync()
    {
        // خالی کردن سبد خرید
         StaticVariable.Information.Count_sales_factor = 0;
         StaticVariable.Information.Sum_sales_factor = 0;
        // MainPage is pushed first, then every page below it is removed, this one included;
        // ToList takes a snapshot so removing pages does not change the collection being looped over.
        await Navigation.PushAsync(new MainPage(), true);
        foreach (var page_remove in Navigation.NavigationStack.Take(Navigation.NavigationStack.Count - 1).ToList())
        {
            Navigation.RemovePage(page_remove);
        }
    }
}
}

/*
 * Shows a customer profile form with two modes chosen by the constructor flag: registering a new
 * customer, or editing the customer whose key is stored in a local file. The constructor fills the
 * year and month lists and sets both the birth and wedding date labels to today's Persian date.
 * FillCustomerAsync then either switches the page into registration mode or posts the stored key
 * to the CustomerInformation endpoint and copies the reply into the fields. Tap handlers open
 * selection dialogs that write the chosen date parts into labels, and RegisterAsync validates the
 * fields, builds slash-separated dates and posts them to CustomerConfirmation or CustomerUpdate.
 * When a request throws, _type_connect records which call to repeat once the no-connection popup
 * disappears.
 */
using DrariVia.Function;
using DrariVia.Pages.Popup;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI.Dialogs;

namespace DrariVia.Pages.Customer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProfilePage : ContentPage
    {
        /// <summary>
        /// Picks the mode: true sends the form to the registration endpoint and keeps the password
        /// fields, false loads and updates an existing customer.
        /// </summary>
        bool _is_register = false;
        /// <summary>
        /// Which request closing the no-connection popup repeats; None, the starting value, makes
        /// closing it do nothing.
        /// </summary>
        Enum.TypeConnect _type_connect = Enum.TypeConnect.None;
        ObservableCollection<string> _list_year = new ObservableCollection<string>();
        ObservableCollection<string> _list_month = new ObservableCollection<string>();
        /// <summary>
        /// Day entries for the birth month; FillListDay replaces this collection, and the birthday
        /// day dialog refills it before opening so it matches _indexMonth_brithDay.
        /// </summary>
        ObservableCollection<string> _list_day = new ObservableCollection<string>();
        /// <summary>
        /// 1-based month numbers, as PersianCalendar.GetMonth returns them; they go into the saved
        /// date strings as two digits.
        /// </summary>
        int _indexMonth_brithDay = 0;
        int _indexMonth_weddingDay = 0;
        public ProfilePage(bool Is_register = false)
        {
            InitializeComponent();
            _is_register = Is_register;
            _list_year = Date.ListYear(StaticVariable.year_brithDay_start);
            _list_month = Date.ListMonth();
            var persianCalendar = new PersianCalendar();
            // Chained assignments give both date rows the same start, today's Persian date; these
            // stay as defaults when a loaded profile has no 10-character date.
            lbl_year_weddingDay.Text = lbl_year.Text = persianCalendar.GetYear(DateTime.Now).ToString();
            _indexMonth_weddingDay = _indexMonth_brithDay = persianCalendar.GetMonth(DateTime.Now);
            lbl_month_weddingDay.Text = lbl_month.Text = Date.NameMonth(_indexMonth_brithDay);
            // Day labels are two-digit strings such as "05", so they can be matched against the
            // day lists and put straight into the saved date string.
            lbl_day_weddingDay.Text = lbl_day.Text = Date.FormatNumberLenght(persianCalendar.GetDayOfMonth(DateTime.Now), 2);
            // The day list starts from the current month. Each day picker offers the days of its
            // own chosen month.
            FillListDay(_indexMonth_brithDay);
            // Not awaited: the constructor returns while the profile request is still running, and
            // that method handles its own errors.
            FillCustomerAsync();
        }
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            // Runs only after a failed request set _type_connect; Received repeats the profile
            // load, Send repeats the save with the current field values.
            switch (_type_connect)
            {
                case Enum.TypeConnect.Received:
                    FillCustomerAsync();
                    break;
                case Enum.TypeConnect.Send:
                    RegisterAsync();
                    break;
            }
        }
        private void Txt_TextChanged(object sender, TextChangedEventArgs e)
        {
            ((XF.Material.Forms.UI.MaterialTextField)sender).HasError = false;
        }
        private void Txt_family_Completed(object sender, EventArgs e)
        {
            txt_pish_shomare_tel.Focus();
        }
        /// <summary>
        /// Refills the day list first so it fits the current birth month; a result of -1 means the
        /// dialog was dismissed and the label is kept.
        /// </summary>
        private async void TapGestureRecognizer_day_brithday_TappedAsync(object sender, EventArgs e)
        {
            FillListDay(_indexMonth_brithDay);
            var checkedIndex = await XF.Material.Forms.UI.Dialogs.MaterialDialog.Instance.SelectActionAsync("روز تولد را انتخاب کنید", _list_day);
            if (checkedIndex != -1)
            {
                lbl_day.Text = _list_day[checkedIndex];
            }
        }
        private async void TapGestureRecognizer_month_brithday_TappedAsync(object sender, EventArgs e)
        {
            var checkedIndex = await XF.Material.Forms.UI.Dialogs.MaterialDialog.Instance.SelectActionAsync("ماه تولد را انتخاب کنید", _list_month);
            if (checkedIndex != -1)
            {
                // The code treats list position n as month n+1: picking the third entry (index 2)
                // stores month 3.
                _indexMonth_brithDay = checkedIndex + 1;
                lbl_month.Text = _list_month[checkedIndex];
                // Refreshing the day list here also resets a day the new month lacks.
                FillListDay(_indexMonth_brithDay);
            }
        }
        private async void TapGestureRecognizer_year_brithday_TappedAsync(object sender, EventArgs e)
        {
            var checkedIndex = await XF.Material.Forms.UI.Dialogs.MaterialDialog.Instance.SelectActionAsync("سال تولد را انتخاب کنید", _list_year);
            if (checkedIndex != -1)
                lbl_year.Text = _list_year[checkedIndex];
        }
        private void radioBtn_man_SelectedChanged(object sender, XF.Material.Forms.UI.SelectedChangedEventArgs e)
        {
            // Each button of a pair writes the opposite value into its partner, so one of the two
            // stays selected.
            radioBtn_woman.IsSelected = !radioBtn_man.IsSelected;
        }
        private void radioBtn_woman_SelectedChanged(object sender, XF.Material.Forms.UI.SelectedChangedEventArgs e)
        {
            radioBtn_man.IsSelected = !radioBtn_woman.IsSelected;
        }
        private void radioBtn_married_SelectedChanged(object sender, XF.Material.Forms.UI.SelectedChangedEventArgs e)
        {
            // The wedding-date grid follows this button; RegisterAsync likewise sends a wedding
            // date only when it is selected.
            grid_weddingDay.IsVisible = radioBtn_married.IsSelected;
            radioBtn_single.IsSelected = !radioBtn_married.IsSelected;
        }
        private void radioBtn_single_SelectedChanged(object sender, XF.Material.Forms.UI.SelectedChangedEventArgs e)
        {
            radioBtn_married.IsSelected = !radioBtn_single.IsSelected;
        }
        private async void TapGestureRecognizer_day_weddingDay_TappedAsync(object sender, EventArgs e)
        {
            // Builds a local list from the wedding month instead of using _list_day, which belongs
            // to the birth month.
            var list_day = Date.ListDay(_indexMonth_weddingDay);
            var checkedIndex = await XF.Material.Forms.UI.Dialogs.MaterialDialog.Instance.SelectActionAsync("روز ازدواج را انتخاب کنید", list_day);
            if (checkedIndex != -1)
            {
                lbl_day_weddingDay.Text = list_day[checkedIndex];
            }
        }
        private async void TapGestureRecognizer_month_weddingDay_TappedAsync(object sender, EventArgs e)
        {
            var checkedIndex = await XF.Material.Forms.UI.Dialogs.MaterialDialog.Instance.SelectActionAsync("ماه ازدواج را انتخاب کنید", _list_month);
            if (checkedIndex != -1)
            {
                _indexMonth_weddingDay = checkedIndex + 1;
                lbl_month_weddingDay.Text = _list_month[checkedIndex];
                // A day past the new month's end falls back to "01", as FillListDay does for the
                // birth day.
                if (!Date.ListDay(_indexMonth_weddingDay).Contains(lbl_day_weddingDay.Text))
                    lbl_day_weddingDay.Text = "01";
            }
        }
        private async void TapGestureRecognizer_year_weddingDay_TappedAsync(object sender, EventArgs e)
        {
            var checkedIndex = await XF.Material.Forms.UI.Dialogs.MaterialDialog.Instance.SelectActionAsync("سال ازدواج را انتخاب کنید", _list_year);
            if (checkedIndex != -1)
                lbl_year_weddingDay.Text = _list_year[checkedIndex];
        }
        private void Btn_update_Clicked(object sender, EventArgs e)
        {
            // One handler serves both modes; RegisterAsync picks the endpoint from _is_register.
            RegisterAsync();
        }
        private async void FillCustomerAsync()
        {
            // In registration mode nothing is loaded: the mobile field is made editable and the
            // method returns before reading the stored key.
            if (_is_register == true)
            {
                txt_mobile.IsEnabled = true;
                Title = "ثبت نام در " + StaticVariable.name_app;
                btn_update.Text = "ثبت نام";
                txt_mobile.Focus();
                return;
            }
            else
            {
                // Password fields are used only when registering.
                grid_pass.IsVisible = false;
            }
            var pkey = Convert.ToInt32(File.ReadFromFile(Enum.VariableFile.Pk_customer));
            var loadingDialog = await Function.Popup.Loading_dialogAsync(Enum.TypeloadingDialog.Received);
            try
            {
                var uri = new Uri(string.Format(StaticVariable.AddressApi + "CustomerInformation"));
                var json = new JObject
                {
                    {"Pkey",pkey },
                };
                var content = new StringContent(JsonConvert.SerializeObject(json), System.Text.Encoding.UTF8, "application/json");
                using (var response = await StaticVariable.client.PostAsync(uri, content))
                using (var responseContent = response.Content)
                {
                    var responseString = await responseContent.ReadAsStringAsync();
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var row_customer = JObject.Parse(responseString);
                        txt_pish_shomare_tel.Text = row_customer.Value<string>("area_code");
                        var brithDay = row_customer.Value<string>("brithDay");
                        // Dates arrive as a 10-character year/month/day string: "1370/05/21" gives
                        // year "1370", month 5 and day "21". Any other length keeps the
                        // constructor's defaults.
                        if (brithDay.Length == 10)
                        {
                            lbl_year.Text = brithDay.Substring(0, 4);
                            // The month index is stored as well, so later day dialogs and the
                            // saved date use the loaded month.
                            _indexMonth_brithDay = Convert.ToInt16(brithDay.Substring(5, 2));
                            lbl_month.Text = Date.NameMonth(_indexMonth_brithDay);
                            lbl_day.Text = brithDay.Substring(8, 2);
                        }
                        txt_family.Text = row_customer.Value<string>("family_customer");
                        radioBtn_man.IsSelected = row_customer.Value<bool>("is_man");
                        radioBtn_married.IsSelected = row_customer.Value<bool>("is_married");
                        txt_mobile.Text = row_customer.Value<string>("mobile");
                        // The mobile number can't be edited in this mode; the CustomerUpdate
                        // request carries no mobile field.
                        txt_mobile.IsEnabled = false;
                        txt_name.Text = row_customer.Value<string>("name_customer");
                        txt_tel.Text = row_customer.Value<string>("phone");
                        var wedding_day = row_customer.Value<string>("wedding_day");
                        if (wedding_day.Length == 10)
                        {
                            lbl_year_weddingDay.Text = wedding_day.Substring(0, 4);
                            _indexMonth_weddingDay = Convert.ToInt16(wedding_day.Substring(5, 2));
                            lbl_month_weddingDay.Text = Date.NameMonth(_indexMonth_weddingDay);
                            lbl_day_weddingDay.Text = wedding_day.Substring(8, 2);
                        }
                        txt_name.Focus();
                        await loadingDialog.DismissAsync();
                    }
                    else
                    {
                        // A non-OK reply is parsed as JSON with a Message property, which is shown
                        // as a warning.
                        await loadingDialog.DismissAsync();
                        var obj = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), Enum.TypeAlert.Warning), true);
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, from the request or from parsing the reply, ends up here.
                await loadingDialog.DismissAsync();
                var PageAlertNoConnection = new Pages.Popup.PageAlertNoConnection();
                PageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
                // The retry kind is recorded only when Message_try_catchAsync returns true; that
                // call shows the popup created above.
                if (await Function.Popup.Message_try_catchAsync(ex))
                {
                    // Closing the no-connection popup then re-runs FillCustomerAsync through
                    // PageAlertNoConnection_Disappearing.
                    _type_connect = Enum.TypeConnect.Received;
                }
            }
        }
        /// <summary>
        /// Swaps _list_day for the given month's day list and resets a birth day that the list
        /// lacks to "01": if the list stops at "30", a chosen "31" becomes "01".
        /// </summary>
        private void FillListDay(int indexMonth)
        {
            _list_day.Clear();
            _list_day = Date.ListDay(indexMonth);
            if (_list_day.Where(p => p == lbl_day.Text).Count() == 0)
            {
                lbl_day.Text = "01";
            }
        }
        /// <summary>
        /// Checks the fields in a fixed order and stops at the first failure, giving that field
        /// error text and focus, so only one error shows at a time. Valid input is posted as a
        /// registration or an update depending on _is_register.
        /// </summary>
        private async void RegisterAsync()
        {
            // Example: "09123456789" passes both mobile checks, being 11 characters long and
            // starting with "09". This length check also keeps the Substring below in range.
            if (!(txt_mobile.Text.Trim().Length == 11))
            {
                txt_mobile.ErrorText = "شماره موبایل را به صورت 11 رقمی وارد کنید";
                txt_mobile.HasError = true;
                txt_mobile.Focus();
                return;
            }
            if (txt_mobile.Text.Trim().Substring(0, 2) != "09")
            {
                txt_mobile.ErrorText = "شماره موبایل را به صورت صحیح وارد کنید";
                txt_mobile.HasError = true;
                txt_mobile.Focus();
                return;
            }
            // Password rules apply only when registering, since edit mode hides those fields.
            if (_is_register)
            {
                if (string.IsNullOrEmpty(txt_password.Text.Trim()))
                {
                    txt_password.ErrorText = "رمز عبور را وارد کنید";
                    txt_password.HasError = true;
                    txt_password.Focus();
                    return;
                }
                if (txt_password.Text.Trim().Length < 4)
                {
                    txt_password.ErrorText = "رمز عبور حداقل باید 4 رقمی باشد";
                    txt_password.HasError = true;
                    txt_password.Focus();
                    return;
                }
                if (txt_password.Text.Trim() != txt_repeat_password.Text.Trim())
                {
                    txt_repeat_password.ErrorText = "رمز عبور با تکرار رمز عبور یکسان نمی باشد";
                    txt_repeat_password.HasError = true;
                    txt_repeat_password.Focus();
                    return;
                }
            }
            if (txt_name.Text.Trim() == string.Empty)
            {
                txt_name.ErrorText = "نام را وارد کنید";
                txt_name.HasError = true;
                txt_name.Focus();
                return;
            }
            if (txt_family.Text.Trim() == string.Empty)
            {
                txt_family.ErrorText = "نام خانوادگی را وارد کنید";
                txt_family.HasError = true;
                txt_family.Focus();
                return;
            }
            // With year "1370", month 5 and day "21" this gives "1370/05/21", the 10-character
            // form FillCustomerAsync reads back.
            var brithDay = lbl_year.Text + "/" + Date.FormatNumberLenght(_indexMonth_brithDay, 2) + "/" + lbl_day.Text;
            // A single customer sends an empty wedding date, which on the next load fails the
            // length check and leaves the default labels.
            var weddingDay = "";
            if (radioBtn_married.IsSelected)
            {
                weddingDay = lbl_year_weddingDay.Text + "/" + Date.FormatNumberLenght(_indexMonth_weddingDay, 2) + "/" + lbl_day_weddingDay.Text;
            }
            if (_is_register)
            {
                // The loading dialog is dismissed explicitly on every path and also disposed when
                // the using block ends.
                using (var loadingDialog = await Function.Popup.Loading_dialogAsync(Enum.TypeloadingDialog.Register))
                {
                    try
                    {
                        // Besides the profile fields, the registration request carries the
                        // password and the SMS purpose as the integer value of TypeSms.Register.
                        var uri = new Uri(string.Format(StaticVariable.AddressApi + "CustomerConfirmation"));
                        var json = new JObject
                    {
                        {"mobile",txt_mobile.Text },
                        {"name_customer",txt_name.Text },
                        {"family_customer",txt_family.Text },
                        {"password",txt_password.Text },
                        {"phone",txt_tel.Text },
                        {"area_code",txt_pish_shomare_tel.Text },
                        {"brithDay",brithDay },
                        {"is_married",radioBtn_married.IsSelected},
                        {"wedding_day",weddingDay},
                        {"is_man",radioBtn_man.IsSelected},
                        {"type_input",(int)Enum.TypeSms.Register}
                    };
                        var content = new StringContent(JsonConvert.SerializeObject(json), System.Text.Encoding.UTF8, "application/json");
                        using (var response = await StaticVariable.client.PostAsync(uri, content))
                        using (var responseContent = response.Content)
                        {
                            var responseString = await responseContent.ReadAsStringAsync();
                            // Dismissed before the status check, so the dialog is gone on success
                            // and on failure.
                            await loadingDialog.DismissAsync();
                            if (response.StatusCode == HttpStatusCode.OK)
                            {
                                // On success the flow continues on the SMS confirmation page,
                                // which receives the mobile number, the SMS type and the full
                                // name.
                                await Navigation.PushAsync(new ReceiveSMSConfirmationPage(txt_mobile.Text, Enum.TypeSms.Register, txt_name.Text + " " + txt_family.Text));
                            }
                            else
                            {
                                var obj = JObject.Parse(responseString);
                                await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), Enum.TypeAlert.Warning), true);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        await loadingDialog.DismissAsync();
                        var PageAlertNoConnection = new Pages.Popup.PageAlertNoConnection();
                        PageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
                        if (await Function.Popup.Message_try_catchAsync(ex))
                        {
                            // The retry re-runs RegisterAsync, which validates again and sends
                            // whatever the fields hold at that moment.
                            _type_connect = Enum.TypeConnect.Send;
                        }
                    }
                }
            }
            else
            {
                var loadingDialog = await Function.Popup.Loading_dialogAsync(Enum.TypeloadingDialog.Update);
                try
                {
                    var uri = new Uri(string.Format(StaticVariable.AddressApi + "CustomerUpdate"));
                    // The update is keyed by the customer key read from the local file again, not
                    // by a value kept from the load.
                    var json = new JObject
                    {
                        {"pkey",Convert.ToInt32(File.ReadFromFile(Enum.VariableFile.Pk_customer))},
                        {"area_code",txt_pish_shomare_tel.Text },
                        {"brithDay",brithDay },
                        {"family_customer",txt_family.Text },
                        {"is_man",radioBtn_man.IsSelected },
                        {"is_married",radioBtn_married.IsSelected },
                        {"name_customer",txt_name.Text },
                        {"phone",txt_tel.Text },
                        {"wedding_day",weddingDay },
                    };
                    var content = new StringContent(JsonConvert.SerializeObject(json), System.Text.Encoding.UTF8, "application/json");
                    using (var response = await StaticVariable.client.PostAsync(uri, content))
                    using (var responseContent = response.Content)
                    {
                        var responseString = await responseContent.ReadAsStringAsync();
                        await loadingDialog.DismissAsync();
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            // Updates the shared display name to the saved name, then returns to
                            // the previous page.
                            StaticVariable.Information.NameFamily_customer = txt_name.Text + " " + txt_family.Text;
                            await Navigation.PopAsync();
                        }
                        else
                        {
                            var obj = JObject.Parse(responseString);
                            await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), Enum.TypeAlert.Warning), true);
                        }
                    }
                }
                catch (Exception ex)
                {
                    await loadingDialog.DismissAsync();
                    var PageAlertNoConnection = new Pages.Popup.PageAlertNoConnection();
                    PageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
                    if (await Function.Popup.Message_try_catchAsync(ex))
                    {
                        // As in the registration branch, closing the popup repeats this save
                        // through RegisterAsync.
                        _type_connect = Enum.TypeConnect.Send;
                    }
                }
            }
        }
    }
}

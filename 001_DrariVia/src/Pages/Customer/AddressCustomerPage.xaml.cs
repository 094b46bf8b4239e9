/*
 * A form page for adding a new customer delivery address or editing an existing one. The
 * constructor stores the mode and the row to edit, wires taps on the state and city grids to
 * pickers over a shared state/city list, then starts FillPageAsync. FillPageAsync posts the
 * customer key to the CustomerAddressFillAdd endpoint, rebuilds the state/city list from the
 * response, and fills the form either from the response (add) or from _row_update (edit).
 * RegisterAsync validates the form and posts it to CustomerAddressAddUpdate, closing the page on
 * success. When either request throws, the catch block may record in _type_connect which call to
 * repeat, and PageAlertNoConnection_Disappearing reruns that call.
 */
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Models;
using DrariVia.Pages.Popup;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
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
    public partial class AddressCustomerPage : ContentPage
    {
        /// <summary>
        /// True for adding and false for editing; FillPageAsync reads it to decide whether the form
        /// comes from the server response or from _row_update.
        /// </summary>
        public bool _add_true;
        /// <summary>
        /// The address being edited; it is only dereferenced when _add_true is false.
        /// </summary>
        public CustomerAddress _row_update;
        /// <summary>
        /// Which request failed and should be repeated by PageAlertNoConnection_Disappearing; None
        /// repeats nothing.
        /// </summary>
        private TypeConnect _type_connect = TypeConnect.None;
        /// <summary>
        /// One flat list holds both states and cities: rows with Is_state true are states, and each
        /// city points to its state through Pk_state.
        /// </summary>
        private ObservableCollection<StateCity> _list_city_state = new ObservableCollection<StateCity>();
        /// <summary>
        /// Zero means no state chosen; the city picker and RegisterAsync both refuse to continue
        /// while it is zero.
        /// </summary>
        private int _pk_state = 0;
        /// <summary>
        /// Zero means no city chosen, and RegisterAsync then blocks the save.
        /// </summary>
        private int _pk_city = 0;
        /// <summary>
        /// Key of the edited address, sent as "pkey"; it stays 0 unless update mode copies
        /// _row_update.Pkey.
        /// </summary>
        private int _pk_update = 0;

        public AddressCustomerPage(bool Add_true, CustomerAddress Row_update)
        {
            InitializeComponent();

            _add_true = Add_true;
            _row_update = Row_update;

            // Picking a state offers every row flagged as a state, and the chosen index maps back
            // into list_state for its key.
            XamEffects.Commands.SetTap(grid_state, new Command(async () =>
            {
                List<StateCity> list_state = _list_city_state.Where(p => p.Is_state == true).ToList();

                var index_state = await MaterialDialog.Instance.SelectActionAsync(
                    "استان خود را انتخاب کنید",
                    list_state.Select(p => p.Name_city_state).ToList());

                // A result of -1 leaves the current choice untouched.
                if (index_state != -1)
                {
                    _pk_state = list_state[index_state].Pkey;
                    lbl_name_state.Text = list_state[index_state].Name_city_state;

                    // A new state clears the city label and _pk_city, because the old city may
                    // belong to a different state; the user must then pick a city again before
                    // RegisterAsync will save.
                    lbl_name_city.Text = "شهر";
                    lbl_error_state.Text = "";
                    lbl_error_city.Text = "";

                    _pk_city = 0;
                }
            }));

            XamEffects.Commands.SetTap(grid_city, new Command(async () =>
            {
                // Cities are listed per state, so no list can be built until a state is chosen.
                if (_pk_state == 0)
                {
                    lbl_error_state.Text = "استان خود را انتخاب نکرده اید";
                    return;
                }

                // Only rows whose Pk_state equals the chosen state's key are offered, e.g. state
                // key 3 lists cities with Pk_state 3.
                List<StateCity> list_city = _list_city_state.Where(p => p.Pk_state == _pk_state).ToList();

                var index_city = await MaterialDialog.Instance.SelectActionAsync(
                    "شهر خود را انتخاب کنید",
                    list_city.Select(p => p.Name_city_state).ToList());

                if (index_city != -1)
                {
                    _pk_city = list_city[index_city].Pkey;
                    lbl_name_city.Text = list_city[index_city].Name_city_state;
                    lbl_error_city.Text = "";
                }
            }));

            // FillPageAsync is async void, so the constructor returns before the list arrives, and
            // a tap made before then sees an empty list.
            FillPageAsync();
        }

        // بازگشت از صفحات اخطار عدم دسترسی به اینترنت
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            // Reruns whichever request the catch blocks recorded; with None nothing happens.
            switch (_type_connect)
            {
                case TypeConnect.Received:
                    FillPageAsync();
                    break;
                case TypeConnect.Send:
                    RegisterAsync();
                    break;
            }
        }

        private void txt_transferee_TextChanged(object sender, TextChangedEventArgs e)
        {
            txt_transferee.HasError = false;
        }

        private void Txt_mobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            txt_mobile.HasError = false;
        }

        /// <summary>
        /// The Completed handlers move focus along the form: mobile to area code, phone to address,
        /// address to postal code.
        /// </summary>
        private void Txt_mobile_Completed(object sender, EventArgs e)
        {
            txt_area_code.Focus();
        }

        private void txt_phone_Completed(object sender, EventArgs e)
        {
            txt_address.Focus();
        }

        private void txt_address_Completed(object sender, EventArgs e)
        {
            txt_postal_code.Focus();
        }

        private void Txt_address_TextChanged(object sender, TextChangedEventArgs e)
        {
            lbl_error_address.Text = "";
        }

        private void Btn_add_Clicked(object sender, EventArgs e)
        {
            RegisterAsync();
        }

        private async void FillPageAsync()
        {
            // The customer key comes from a stored file and is read before the loading dialog
            // opens.
            int pkey = Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer));

            using (var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received))
            {
                try
                {
                    Uri uri = new Uri(string.Format(StaticVariable.AddressApi + "CustomerAddressFillAdd", string.Empty));

                    JObject att = new JObject();
                    att.Add("Pkey", pkey);

                    StringContent content = new StringContent(JsonConvert.SerializeObject(att), Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await StaticVariable.client.PostAsync(uri, content);
                    HttpContent responseContent = response.Content;
                    var responseString = await responseContent.ReadAsStringAsync();

                    // Any status other than OK is treated as an error whose JSON body carries a
                    // "Message" shown in a warning popup.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        JObject row_fill_page = JObject.Parse(responseString);

                        /////////////////////////////////////////////////////////پر کردن لیست استان و شهر
                        var list_city_state_json = row_fill_page.Value<JArray>("list_city_state");
                        // Clearing first keeps repeated loads, such as a retry, from duplicating
                        // rows.
                        _list_city_state.Clear();
                        foreach (var row in list_city_state_json)
                        {
                            _list_city_state.Add(new StateCity
                            {
                                Is_state = row.Value<bool>("is_state"),
                                Name_city_state = row.Value<string>("name_city_state"),
                                Pkey = row.Value<int>("pkey"),
                                Pk_state = row.Value<int>("pk_state"),
                            });
                        }

                        /////////////////////////////////////////////////////////چک کردن اددوآپدیت
                        if (_add_true == true)
                        {
                            txt_transferee.Text = row_fill_page.Value<string>("nameFamily");
                            txt_mobile.Text = row_fill_page.Value<string>("mobile");
                            txt_area_code.Text = row_fill_page.Value<string>("area_code");
                            txt_phone.Text = row_fill_page.Value<string>("phone");
                        }
                        else
                        {
                            Title = "بروزرسانی آدرس";
                            btn_add.Text = "بروزرسانی اطلاعات";
                            txt_address.Text = _row_update.Address;
                            txt_postal_code.Text = _row_update.Postal_code;
                            txt_mobile.Text = _row_update.Mobile;
                            txt_transferee.Text = _row_update.Transferee;
                            txt_area_code.Text = _row_update.Area_code;
                            txt_phone.Text = _row_update.Phone;
                            // The state is not stored on the address, so it is derived: the city
                            // row gives Pk_state, and that key finds the state row for its name,
                            // e.g. city 12 with Pk_state 3 sets _pk_state to 3 and shows the name
                            // of row 3.
                            _pk_city = _row_update.Pk_city_state;
                            StateCity row_city_state = _list_city_state.FirstOrDefault(p => p.Pkey == _pk_city);
                            _pk_state = row_city_state.Pk_state;
                            lbl_name_city.Text = row_city_state.Name_city_state;
                            StateCity row_state = _list_city_state.FirstOrDefault(p => p.Pkey == _pk_state);
                            lbl_name_state.Text = row_state.Name_city_state;
                            _pk_update = _row_update.Pkey;
                        }

                        // The dialog is dismissed in both branches before the popup opens.
                        await loadingDialog.DismissAsync();
                    }
                    else
                    {
                        await loadingDialog.DismissAsync();
                        JObject json_error = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(json_error.Value<string>("Message"), TypeAlert.Warning), true);
                    }

                    // These disposals run only when no exception was thrown.
                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();
                }
                catch (Exception ex)
                {
                    await loadingDialog.DismissAsync();

                    var pageAlertNoConnection = new PageAlertNoConnection();
                    pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                    // Received is stored only when the helper returns true, so closing the alert
                    // reloads the page.
                    if (await Function.Popup.Message_try_catchAsync(ex))
                        _type_connect = TypeConnect.Received;
                }
            }
        }

        private async void RegisterAsync()
        {
            //***********************************************************  عدم پرکردن نام
            if (string.IsNullOrEmpty(txt_transferee.Text))
            {
                txt_transferee.ErrorText = "نام و نام خانوادگی گیرنده را وارد کنید";
                txt_transferee.HasError = true;
                txt_transferee.Focus();
                return;
            }
            //***********************************************************  عدم پرکردن شماره همراه
            string mobile = txt_mobile.Text ?? "";
            // A null entry becomes "" and fails here, so Substring below always has at least two
            // characters; "09123456789" passes both checks, while "9123456789" fails the length
            // check.
            if (mobile.Length != 11)
            {
                txt_mobile.ErrorText = "شماره تلفن همراه گیرنده باید 11 رقمی باشد";
                txt_mobile.HasError = true;
                txt_mobile.Focus();
                return;
            }
            if ((mobile.Substring(0, 2) != "09"))
            {
                txt_mobile.ErrorText = "شماره تلفن همراه گیرنده را به صورت صحیح وارد کنید";
                txt_mobile.HasError = true;
                txt_mobile.Focus();
                return;
            }
            //***********************************************************  عدم انتخاب استان
            if (_pk_state == 0)
            {
                lbl_error_state.Text = "استان خود را انتخاب کنید";
                return;
            }
            //***********************************************************  عدم انتخاب شهر
            if (_pk_city == 0)
            {
                lbl_error_city.Text = "شهر خود را انتخاب کنید";
                return;
            }
            //***********************************************************  عدم پرکردن آدرس
            if (string.IsNullOrEmpty(txt_address.Text))
            {
                lbl_error_address.Text = "آدرس پستی خود را وارد کنید";
                txt_address.Focus();
                return;
            }
            using (var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Register))
            {
                try
                {
                    var pk_customer = Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer));

                    Uri uri = new Uri(string.Format(StaticVariable.AddressApi + "CustomerAddressAddUpdate", string.Empty));

                    JObject att = new JObject();
                    // In add mode this is 0; in edit mode it is the key of the address being
                    // changed.
                    att.Add("pkey", _pk_update);
                    att.Add("pk_customer", pk_customer);
                    att.Add("transferee", txt_transferee.Text);
                    att.Add("mobile", txt_mobile.Text);
                    // Phone, area code and postal code are not validated and are sent as typed,
                    // possibly null.
                    att.Add("phone", txt_phone.Text);
                    att.Add("area_code", txt_area_code.Text);
                    att.Add("pk_city_state", _pk_city);
                    att.Add("postal_code", txt_postal_code.Text);
                    att.Add("address", txt_address.Text);

                    StringContent content = new StringContent(JsonConvert.SerializeObject(att), Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await StaticVariable.client.PostAsync(uri, content);
                    HttpContent responseContent = response.Content;
                    var responseString = await responseContent.ReadAsStringAsync();

                    // Dismissing before the status check means neither the success nor the error
                    // path runs under the loading dialog.
                    await loadingDialog.DismissAsync();

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // On success the page closes and control returns to the page that opened
                        // it.
                        await Navigation.PopAsync();
                    }
                    else
                    {
                        JObject json_error = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(json_error.Value<string>("Message"), TypeAlert.Warning), true);
                    }

                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();
                }
                catch (Exception ex)
                {
                    await loadingDialog.DismissAsync();

                    var pageAlertNoConnection = new PageAlertNoConnection();
                    pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                    // Send is recorded only when the server could not be reached, so closing the
                    // alert repeats the save.
                    if (await Function.Popup.Message_try_catchAsync(ex))
                        _type_connect = TypeConnect.Send;
                }
            }
        }
    }
}

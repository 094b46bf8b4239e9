/*
 * Drives the sign-in screen. LogInAsync and ChangePassAsync each check the mobile field, show a
 * loading dialog and post a JSON body to the server API. On an OK status they navigate onward;
 * otherwise they show the server's "Message" in a warning popup. Text-changed handlers clear field
 * errors, and the show/hide button toggles password masking. When a request throws,
 * Function.Popup.Message_try_catchAsync decides whether the failed operation is recorded in
 * _type_connet, which PageAlertNoConnection_Disappearing reads to re-run that same operation.
 */
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Pages.Customer;
using DrariVia.Pages.Popup;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LogInPage : ContentPage
    {
        /// <summary>
        /// Records which request to repeat after a connection failure: Send re-runs log-in, Send2
        /// re-runs change-password, and None makes the disappearing handler do nothing.
        /// </summary>
        private TypeConnect _type_connet = TypeConnect.None;

        public LogInPage()
        {
            InitializeComponent();
            txt_mobile.Focus();
        }

        /// <summary>
        /// Dispatches on _type_connet to call LogInAsync or ChangePassAsync again, with whatever
        /// the fields hold at that moment.
        /// </summary>
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            switch (_type_connet)
            {
                case TypeConnect.Send:
                    LogInAsync();
                    break;

                case TypeConnect.Send2:
                    ChangePassAsync();
                    break;
            }
        }

        /// <summary>
        /// Clearing HasError as soon as the user types removes the message set by the checks in
        /// LogInAsync or ChangePassAsync.
        /// </summary>
        private void Txt_mobile_TextChanged(object sender, TextChangedEventArgs e)
        {
            txt_mobile.HasError = false;
        }

        private void Txt_password_TextChanged(object sender, TextChangedEventArgs e)
        {
            txt_password.HasError = false;
        }

        /// <summary>
        /// Pressing the keyboard's completion key in the password field submits the same way as the
        /// enter button.
        /// </summary>
        private void Txt_password_Completed(object sender, EventArgs e)
        {
            LogInAsync();
        }

        /// <summary>
        /// Swaps between masked and plain entry and sets the icon to match the new state. Focus
        /// returns to the field so typing can continue after the tap.
        /// </summary>
        private void Btn_show_hide_pass_Clicked(object sender, EventArgs e)
        {
            if (txt_password.InputType == XF.Material.Forms.UI.MaterialTextFieldInputType.Password)
            {
                txt_password.InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Text;
                btn_show_hide_pass.Source = "show_password_icon.png";
            }
            else
            {
                txt_password.InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Password;
                btn_show_hide_pass.Source = "hide_password_icon.png";
            }

            txt_password.Focus();
        }

        private void Btn_enter_Clicked(object sender, EventArgs e)
        {
            LogInAsync();
        }

        /// <summary>
        /// Pushes a ProfilePage constructed with true on top of this page; the returned task is not
        /// awaited.
        /// </summary>
        private void Btn_register_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ProfilePage(true));
        }

        private void TapGestureRecognizer_chnage_pass_Tapped(object sender, EventArgs e)
        {
            ChangePassAsync();
        }

        private async void LogInAsync()
        {
            //دریافت اطلاعات از فرم برای مقدار دهی متغیر سرور
            string mobile = txt_mobile.Text ?? string.Empty;
            // The length is compared as a string, so only exactly 11 characters pass. An empty or
            // null field becomes "0" and is rejected.
            string length_mobile = mobile.Length.ToString();

            if (length_mobile != "11")
            {
                txt_mobile.ErrorText = "شماره همراه را به صورت 11 رقمی وارد کنید";
                txt_mobile.HasError = true;
                txt_mobile.Focus();
                return;
            }
            else
            {
                // Substring cannot go out of range here because the check above guarantees 11
                // characters. The number must also start with 09.
                string first2_mobile = mobile.Substring(0, 2);

                if (first2_mobile != "09")
                {
                    txt_mobile.ErrorText = "شماره همراه را به صورت صحیح وارد کنید";
                    txt_mobile.HasError = true;
                    txt_mobile.Focus();
                    return;
                }
            }

            // Only null or empty is rejected; a password made of spaces is sent as typed.
            string password = txt_password.Text;
            if (string.IsNullOrEmpty(password))
            {
                txt_password.ErrorText = "رمز عبور را وارد کنید";
                txt_password.HasError = true;
                txt_password.Focus();
                return;
            }

            //نمایش لودینگ
            var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received);

            // Building the request, sending it and parsing the reply all sit in this try. A
            // network error, a non-numeric stored customer key or a reply body that is not JSON
            // all end in the catch branch.
            try
            {
                //ثبت متغیر های جاوا اسکریپت برای ارسال به سرور
                Uri Server_URL = new Uri(string.Format(StaticVariable.AddressApi + "LogIn", string.Empty));

                // pk_customer_old carries the key previously stored in the Pk_customer file,
                // converted to int; Convert.ToInt32 turns a null string into 0.
                JObject Send_var_server = new JObject
                {
                    { "Mobile", mobile},
                    { "Pass", password},
                    { "pk_customer_old", Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer)) },
                };

                var httpContent = new StringContent(JsonConvert.SerializeObject(Send_var_server), Encoding.UTF8, "application/json");
                // Uses the shared StaticVariable.client. The loading dialog is dismissed only
                // after the body is read, so it stays up for the whole round trip.
                var response = await StaticVariable.client.PostAsync(Server_URL, httpContent);
                var responseContent = response.Content;
                var responseString = await responseContent.ReadAsStringAsync();

                //بستن لودینگ
                await loadingDialog.DismissAsync();

                // Any status other than 200 is treated as an error whose body is expected to be
                // JSON with a "Message" string.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    JObject row_customer = JObject.Parse(responseString);

                    // The key returned by the server replaces the stored one, so the next log-in
                    // sends it as pk_customer_old.
                    File.WriteToFile(VariableFile.Pk_customer, row_customer.Value<int>("pk_customer").ToString());

                    //رفتن به صفحه اصلی
                    await Navigation.PushAsync(new MainPage(), true);

                    //حذف صفحات قبلی
                    foreach (var page_remove in Navigation.NavigationStack.Take(Navigation.NavigationStack.Count - 1).ToList())
                    {
                        // ToList copies the pages before removal because RemovePage changes
                        // NavigationStack. Taking Count - 1 pages removes every page except the
                        // newly pushed MainPage, so going back does not return to this page.
                        Navigation.RemovePage(page_remove);
                    }
                }
                else
                {
                    //پیام خطا به کاربر
                    JObject json_error = JObject.Parse(responseString);

                    await PopupNavigation.Instance.PushAsync(new PageAlert(json_error.Value<string>("Message"), TypeAlert.Warning));
                }

                //Dispose
                httpContent.Dispose();
                response.Dispose();
                responseContent.Dispose();
            }
            catch (Exception ex)
            {
                //بستن لودینگ
                await loadingDialog.DismissAsync();

                PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                // A retry is recorded only when Message_try_catchAsync returns true; otherwise
                // _type_connet keeps its previous value.
                if (await Function.Popup.Message_try_catchAsync(ex))
                {
                    _type_connet = TypeConnect.Send;
                }
            }
        }

        /// <summary>
        /// Starts a password reset without needing the password. The server is asked to send a
        /// confirmation SMS of type ChangePass, and on success the user moves to
        /// ReceiveSMSConfirmationPage with the number and an empty third argument.
        /// </summary>
        private async void ChangePassAsync()
        {
            //دریافت اطلاعات از فرم برای مقدار دهی متغیر سرور
            string mobile_number = txt_mobile.Text ?? string.Empty;

            // Unlike LogInAsync, this checks only for at least 11 characters, so a 12-character
            // entry beginning with 09 is still sent.
            if (mobile_number.Length < 11)
            {
                txt_mobile.ErrorText = "شماره همراه باید 11 رقمی باشد";
                txt_mobile.HasError = true;
                txt_mobile.Focus();
                return;
            }
            else
            {
                string first2_mobile = mobile_number.Substring(0, 2);

                if (first2_mobile != "09")
                {
                    txt_mobile.ErrorText = "شماره همراه را به صورت صحیح وارد کنید";
                    txt_mobile.HasError = true;
                    txt_mobile.Focus();
                    return;
                }
            }

            //نمایش لودینگ
            var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received);

            try
            {
                //ثبت متغیر های جاوا اسکریپت برای ارسال به سرور
                Uri Server_URL = new Uri(string.Format(StaticVariable.AddressApi + "CustomerConfirmation", string.Empty));

                // type_input is the integer value of TypeSms.ChangePass, the same type later
                // passed to the confirmation page.
                JObject Send_var_server = new JObject
                {
                    { "type_input", (int)TypeSms.ChangePass},
                    { "Mobile", mobile_number},
                };

                var httpContent = new StringContent(JsonConvert.SerializeObject(Send_var_server), Encoding.UTF8, "application/json");
                var response = await StaticVariable.client.PostAsync(Server_URL, httpContent);
                var responseContent = response.Content;
                var responseString = await responseContent.ReadAsStringAsync();

                //بستن لودینگ
                await loadingDialog.DismissAsync();

                // On success this page stays in the stack beneath the confirmation page, unlike
                // the log-in path, which clears the stack.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    //ارسال پیامک را با موفقیت انجام شد و رفتن به صفحه دریافت پیامک
                    await Navigation.PushAsync(new ReceiveSMSConfirmationPage(mobile_number, TypeSms.ChangePass, ""));
                }
                else
                {
                    //پیام خطا به کاربر
                    JObject json_error = JObject.Parse(responseString);

                    await PopupNavigation.Instance.PushAsync(new PageAlert(json_error.Value<string>("Message"), TypeAlert.Warning));
                }

                //Dispose
                httpContent.Dispose();
                response.Dispose();
                responseContent.Dispose();
            }
            catch (Exception ex)
            {
                //بستن لودینگ
                await loadingDialog.DismissAsync();

                PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                // Records Send2 so the disappearing handler can re-run ChangePassAsync, but only
                // when Message_try_catchAsync returns true.
                if (await Function.Popup.Message_try_catchAsync(ex))
                {
                    _type_connet = TypeConnect.Send2;
                }
            }
        }
    }
}

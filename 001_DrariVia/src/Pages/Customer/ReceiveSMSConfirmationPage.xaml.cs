/*
 * Collects a five-character confirmation code, one character per entry box, and submits it
 * together with the mobile number passed in by the caller. When a box receives a character, the
 * handler moves focus to the next box and tries to submit, but submission only goes ahead once all
 * five boxes hold one character each. The SMS type chosen at construction selects the API endpoint
 * and what happens on success: logging in after registration, or continuing to a password change.
 * A server rejection clears the boxes and shows the server's message. A thrown exception may set a
 * flag that the no-connection handler reads to retry.
 */
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Pages.Popup;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Customer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReceiveSMSConfirmationPage : ContentPage
    {
        /// <summary>
        /// Selects both the endpoint posted to and the follow-up navigation in
        /// CodeConfirmationCheckAsync.
        /// </summary>
        private TypeSms _type_sms;
        private string _mobile = "";
        private string _nameFamily = "";
        /// <summary>
        /// Set to Received when the exception helper returns true;
        /// PageAlertNoConnection_Disappearing reads it once and then puts it back to None.
        /// </summary>
        private TypeConnect _type_connect = TypeConnect.None;
        /// <summary>
        /// The SMS type defaults to Register and the name to empty, so callers that pass only a
        /// mobile number get the registration flow.
        /// </summary>
        public ReceiveSMSConfirmationPage(string Mobile, TypeSms Type_sms = TypeSms.Register, string NameFamily = "")
        {
            InitializeComponent();

            _mobile = Mobile;
            _type_sms = Type_sms;
            _nameFamily = NameFamily;
            lbl_mobile.Text = "کد تایید برای شماره " + Mobile + " ارسال گردید";

            // Focus starts on the first box so the code can be typed left to right.
            txt_code1.Focus();
        }
        /// <summary>
        /// Retries the submission only when the previous failure set the flag. Resetting afterwards
        /// stops a later disappearance from submitting again.
        /// </summary>
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            switch (_type_connect)
            {
                case TypeConnect.Received:
                    CodeConfirmationCheckAsync();
                    break;
            }
            _type_connect = TypeConnect.None;
        }
        /// <summary>
        /// Going back to the previous page lets the user correct the number, since this page only
        /// receives it through the constructor.
        /// </summary>
        private void TapGestureRecognizer_edit_mobile_Tapped(object sender, EventArgs e)
        {
            Navigation.PopAsync();
        }
        /// <summary>
        /// Every box handler attempts submission, not just the last one. If boxes are filled out of
        /// order, for example box 2 last, that box's handler completes the code and submits.
        /// </summary>
        private void Txt_code1_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txt_code1.Text.Length == 1)
            {
                CodeConfirmationCheckAsync();
                txt_code2.Focus();
            }
        }
        private void Txt_code2_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txt_code2.Text.Length == 1)
            {
                CodeConfirmationCheckAsync();
                txt_code3.Focus();
            }
        }
        private void Txt_code3_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txt_code3.Text.Length == 1)
            {
                CodeConfirmationCheckAsync();
                txt_code4.Focus();
            }
        }
        private void Txt_code4_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txt_code4.Text.Length == 1)
            {
                CodeConfirmationCheckAsync();
                txt_code5.Focus();
            }
        }
        /// <summary>
        /// The last box has no next box to focus, so it only attempts submission.
        /// </summary>
        private void Txt_code5_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (txt_code5.Text.Length == 1)
            {
                CodeConfirmationCheckAsync();
            }
        }
        /// <summary>
        /// Declared async void, so callers cannot await it. It reports failures itself through the
        /// catch block instead of throwing to the event handlers.
        /// </summary>
        private async void CodeConfirmationCheckAsync()
        {
            // The non-short-circuit & evaluates all five lengths. The code proceeds only when
            // every box holds exactly one character.
            if (txt_code1.Text.Length == 1 & txt_code2.Text.Length == 1 & txt_code3.Text.Length == 1 & txt_code4.Text.Length == 1 &
                txt_code5.Text.Length == 1)
            {
                // Boxes holding "1","2","3","4","5" give "12345".
                string code_confirmation = txt_code1.Text + txt_code2.Text + txt_code3.Text + txt_code4.Text + txt_code5.Text;

                // The loading popup is dismissed explicitly on each path and also disposed when
                // the using block ends.
                using (var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received))
                {
                    try
                    {
                        switch (_type_sms)
                        {
                            case TypeSms.Register:

                                Uri requestUri = new Uri(string.Format(StaticVariable.AddressApi + "CustomerRegister"));

                                JObject json = new JObject
                                {
                                    { "code_confirmation",code_confirmation},
                                    { "mobile",_mobile}
                                };

                                var content = new StringContent(JsonConvert.SerializeObject(json), System.Text.Encoding.UTF8, "application/json");
                                HttpResponseMessage response = await StaticVariable.client.PostAsync(requestUri, content);
                                HttpContent responseContent = response.Content;

                                var responseString = await responseContent.ReadAsStringAsync();

                                // Dismissing before branching keeps the loading popup from
                                // covering either the next page or the alert.
                                await loadingDialog.DismissAsync();

                                if (response.StatusCode == System.Net.HttpStatusCode.OK)
                                {
                                    // After pushing the login page, every page below the top one
                                    // is removed. For a stack of [Home, Register, this page,
                                    // LogIn], Count is 4, so Take(3) removes the first three and
                                    // only LogIn remains.
                                    await Navigation.PushAsync(new LogInPage(), true);

                                    foreach (Page page_remove in Navigation.NavigationStack.Take(Navigation.NavigationStack.Count - 1).ToList())
                                    {
                                        Navigation.RemovePage(page_remove);
                                    }
                                }
                                else
                                {
                                    // Clearing the boxes also fires their TextChanged handlers,
                                    // but with length 0 none of them submits. Focus then returns
                                    // to the first box for re-entry.
                                    txt_code1.Text = txt_code2.Text = txt_code3.Text = txt_code4.Text = txt_code5.Text = "";
                                    txt_code1.Focus();

                                    // The error body is parsed as JSON, and its Message field
                                    // becomes the warning text.
                                    var obj = JObject.Parse(responseString);

                                    string msg = obj.Value<string>("Message");

                                    await PopupNavigation.Instance.PushAsync(new PageAlert(msg, TypeAlert.Warning));
                                }

                                // These disposals run only on the Register path, after both
                                // outcomes have been handled.
                                content.Dispose();
                                response.Dispose();
                                responseContent.Dispose();

                                break;
                            // On success this page stays in the navigation stack beneath the
                            // password page, which receives the mobile number.
                            case TypeSms.ChangePass:

                                Uri requestUri2 = new Uri(string.Format(StaticVariable.AddressApi + "ChangePasswordConfirmation"));

                                JObject json2 = new JObject
                                {
                                    { "code_confirmation",code_confirmation},
                                    { "mobile",_mobile}
                                };

                                var content2 = new StringContent(JsonConvert.SerializeObject(json2), System.Text.Encoding.UTF8, "application/json");
                                HttpResponseMessage response2 = await StaticVariable.client.PostAsync(requestUri2, content2);
                                HttpContent responseContent2 = response2.Content;

                                var responseString2 = await responseContent2.ReadAsStringAsync();

                                await loadingDialog.DismissAsync();

                                if (response2.StatusCode == System.Net.HttpStatusCode.OK)
                                {
                                    await Navigation.PushAsync(new ChangePassPage(false, _mobile));
                                }
                                else
                                {
                                    txt_code1.Text = txt_code2.Text = txt_code3.Text = txt_code4.Text = txt_code5.Text = "";
                                    txt_code1.Focus();

                                    var obj = JObject.Parse(responseString2);

                                    string msg = obj.Value<string>("Message");

                                    await PopupNavigation.Instance.PushAsync(new PageAlert(msg, TypeAlert.Warning));
                                }

                                break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any exception thrown during the request or parsing lands here, after the
                        // loading popup was possibly already dismissed on the normal path.
                        await loadingDialog.DismissAsync();

                        PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                        pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                        // The flag is set only when the helper returns true.
                        // PageAlertNoConnection_Disappearing then resubmits the code that is still
                        // in the boxes.
                        if (await Function.Popup.Message_try_catchAsync(ex))
                        {
                            _type_connect = TypeConnect.Received;
                        }
                    }
                }
            }
        }
    }
}

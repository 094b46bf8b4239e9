/*
 * Lets a customer set a new password, with or without first giving the current one. The
 * constructor decides whether the current-password section is shown. That visibility then decides
 * whether the current password is required, whether the stored customer key is sent, and which
 * page follows success. The Done key on the repeat field and the change button both run the same
 * routine: it validates the fields, shows a loading popup and POSTs a JSON body to the
 * ChangePassword endpoint. On success it replaces the whole navigation stack with the next page.
 */
using DrariVia.Enum;
using DrariVia.Function;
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
using static Xamarin.Forms.TextChangedEventArgs;

namespace DrariVia.Pages.Customer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ChangePassPage : ContentPage
    {
        /// <summary>
        /// Mobile number given by the caller; it is sent unchanged in the request body and is empty
        /// when the caller gave none.
        /// </summary>
        string _mobile = "";
        public ChangePassPage(bool PassOld, string Mobile = "")
        {
            InitializeComponent();

            _mobile = Mobile;

            // PassOld is the single switch, later read back through grid_pass_old.IsVisible, so
            // hiding this grid is what makes the flow skip the current password.
            grid_pass_old.IsVisible = PassOld;
            txt_password_old.Focus();
        }
        #region Events
        /// <summary>
        /// Clearing HasError on every keystroke removes a validation message as soon as the user
        /// starts correcting that field; the new and repeat fields do the same.
        /// </summary>
        private void Txt_password_old_TextChanged(object sender, TextChangedEventArgs e)
        {
            txt_password_old.HasError = false;
        }
        /// <summary>
        /// Flips the field between masked and plain text and swaps the icon with it, so the button
        /// matches the current state; the new and repeat fields use the same pattern.
        /// </summary>
        private void Btn_show_hide_pass_old_Clicked(object sender, EventArgs e)
        {
            if (txt_password_old.InputType == XF.Material.Forms.UI.MaterialTextFieldInputType.Password)
            {
                txt_password_old.InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Text;
                btn_show_hide_pass_old.Source = "show_password_icon.png";
            }
            else
            {
                txt_password_old.InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Password;
                btn_show_hide_pass_old.Source = "hide_password_icon.png";
            }
        }

        private void Txt_password_new_TextChanged(object sender, TextChangedEventArgs e)
        {
            txt_password_new.HasError = false;
        }
        private void Btn_show_hide_pass_new_Clicked(object sender, EventArgs e)
        {
            if (txt_password_new.InputType == XF.Material.Forms.UI.MaterialTextFieldInputType.Password)
            {
                txt_password_new.InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Text;
                btn_show_hide_pass_new.Source = "show_password_icon.png";
            }
            else
            {
                txt_password_new.InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Password;
                btn_show_hide_pass_new.Source = "hide_password_icon.png";
            }
        }

        private void Txt_password_repeat_TextChanged(object sender, TextChangedEventArgs e)
        {
            txt_password_repeat.HasError = false;
        }
        private void Btn_show_hide_pass_repeat_Clicked(object sender, EventArgs e)
        {
            if (txt_password_repeat.InputType == XF.Material.Forms.UI.MaterialTextFieldInputType.Password)
            {
                txt_password_repeat.InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Text;
                btn_show_hide_pass_repeat.Source = "show_password_icon.png";
            }
            else
            {
                txt_password_repeat.InputType = XF.Material.Forms.UI.MaterialTextFieldInputType.Password;
                btn_show_hide_pass_repeat.Source = "hide_password_icon.png";
            }
        }
        /// <summary>
        /// Pressing the keyboard's completion key on the last field submits just like the button.
        /// </summary>
        private void Txt_password_repeat_Completed(object sender, EventArgs e)
        {
            Change_passAsync();
        }

        private void Btn_chnage_pass_Clicked(object sender, EventArgs e)
        {
            Change_passAsync();
        }
        #endregion

        #region Method
        private async void Change_passAsync()
        {
            // Stays -1 when the current-password section is hidden, so the server then receives -1
            // together with the mobile number instead of a stored key.
            int pkey = -1;
            string pass_old = txt_password_old.Text;

            if (grid_pass_old.IsVisible) // یعنی رمز عبور فعلی را ثبت کرده است و لذا پک لازم دراد
            {
                if (string.IsNullOrEmpty(pass_old))
                {
                    // رمز فعلی خالی است

                    txt_password_old.ErrorText = "رمز عبور فعلی را وارد کنید";
                    txt_password_old.HasError = true;
                    txt_password_old.Focus();
                    return;
                }

                // The customer key is read from local storage only when the current password is
                // being checked.
                pkey = Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer));
            }

            string pass_new = txt_password_new.Text;
            // Null or fewer than four characters is rejected; for example "abc" has length 3 and
            // stops here.
            if (pass_new == null || pass_new.Length < 4)
            {
                // رمز جدید کمتر از چهار کارکتر است

                txt_password_new.ErrorText = "رمز عبور جدید باید حداقل 4 کارکتری باشد";
                txt_password_new.HasError = true;
                txt_password_new.Focus();
                return;
            }
            // The comparison is ordinal, so a repeat that differs only in letter case or a
            // trailing space is rejected.
            if (pass_new != txt_password_repeat.Text)
            {
                // تکرار رمز جدید با رمز عبور اصلی یکسان نیست

                txt_password_repeat.ErrorText = "تکرار رمز عبور با رمز عبور جدید یکسان نمی باشد";
                txt_password_repeat.HasError = true;
                txt_password_repeat.Focus();
                return;
            }

            // The using block disposes the loading popup once the attempt ends, whether it
            // succeeds or fails.
            using (var loadingDialog = await DrariVia.Function.Popup.Loading_dialogAsync(TypeloadingDialog.Update))
            {
                try
                {
                    var uri = new Uri(string.Format(StaticVariable.AddressApi + "ChangePassword"));

                    var json = new JObject();
                    json.Add("pk_customer", pkey);
                    json.Add("Mobile", _mobile);
                    json.Add("Pass_old", pass_old);
                    json.Add("Pass_new", pass_new);


                    var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");

                    var response = await StaticVariable.client.PostAsync(uri, content);
                    var responseContent = response.Content;

                    var responseString = await responseContent.ReadAsStringAsync();


                    // Dismissed before branching so the popup is gone before navigation or the
                    // warning alert appears.
                    await loadingDialog.DismissAsync();

                    // Any status other than 200 is treated as failure, and the reason is expected
                    // in the body.
                    if (response.StatusCode == HttpStatusCode.OK) // یعنی درخواست ارسال شود
                    {
                        // A shown current-password section means the customer was already signed
                        // in and goes to MainPage; otherwise they are sent to log in with the new
                        // password.
                        if (grid_pass_old.IsVisible == true) // یعنی قبلا مشتری نام کاربری و رمز عبوری داشته است
                        {
                            await Navigation.PushAsync(new MainPage());
                        }
                        else
                        {
                            await Navigation.PushAsync(new LogInPage());
                        }

                        // حذف تمام صفحات
                        foreach (Page page_remove in Navigation.NavigationStack.Take(Navigation.NavigationStack.Count - 1).ToList())
                        {
                            // Runs over a ToList copy taken before any removal, because the stack
                            // changes as pages are removed. With the stack [Home, ChangePassPage,
                            // MainPage], it removes Home and ChangePassPage and leaves the new
                            // page alone.
                            Navigation.RemovePage(page_remove);
                        }
                    }
                    else
                    {
                        // The error body is parsed as a JSON object and its Message value is
                        // shown; a body that isn't JSON throws here and is reported by the catch
                        // block instead.
                        JObject jObject = JObject.Parse(responseString);

                        await PopupNavigation.Instance.PushAsync(new DrariVia.Pages.Popup.PageAlert(jObject.Value<string>("Message"), TypeAlert.Warning));
                    }
                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();
                }
                catch (Exception ex)
                {
                    // Dismissed here as well, because the exception can occur before the dismissal
                    // in the try block.
                    await loadingDialog.DismissAsync();

                    await DrariVia.Function.Popup.Message_try_catchAsync(ex);
                }
            }
        }
        #endregion
    }
}

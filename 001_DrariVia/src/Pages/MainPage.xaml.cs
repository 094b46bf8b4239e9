/*
 * Drives the app's side menu: when the flyout opens, it shows either a register button or the
 * signed-in customer's items, based on the shared static Information. Each menu tap pushes a page
 * onto the navigation stack. Logging out goes through a question popup, and acts only when the
 * popup reports a positive result as it disappears. It then resets the stored customer key to "0",
 * clears the static information and rebuilds navigation with a fresh MainPage as the only page.
 */
using DrariVia.Enum;
using DrariVia.Pages.Customer;
using DrariVia.Pages.Popup;
using DrariVia.Pages.SalesFactor;
using DrariVia.Pages.Sms;
using System;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using static DrariVia.Function.StaticVariable;

namespace DrariVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPage : MasterDetailPage
    {
        public MainPage()
        {
            InitializeComponent();
        }

        private void MasterDetailPage_IsPresentedChanged(object sender, EventArgs e)
        {
            // Visibility is refreshed only when the flyout opens, so changes to Information made
            // since the last opening show up each time.
            if (IsPresented)
            {
                if (Function.StaticVariable.Information.Is_register)
                {
                    btn_register.IsVisible = false;
                    lbl_name_user.IsVisible = true;
                    grid_my_address.IsVisible = true;
                    grid_my_list_order.IsVisible = true;
                    grid_change_pass.IsVisible = true;
                    grid_log_out.IsVisible = true;
                    grid_profile.IsVisible = true;
                    // A customer without a stored name, null or empty, is shown by mobile number
                    // instead.
                    if (string.IsNullOrEmpty(Information.NameFamily_customer))
                    {
                        lbl_name_user.Text = Information.Mobile;
                    }
                    else
                    {
                        lbl_name_user.Text = Information.NameFamily_customer;
                    }
                }
                else
                {
                    btn_register.IsVisible = true;
                    lbl_name_user.IsVisible = false;
                    grid_my_address.IsVisible = false;
                    grid_my_list_order.IsVisible = false;
                    grid_change_pass.IsVisible = false;
                    grid_log_out.IsVisible = false;
                    grid_profile.IsVisible = false;
                }
            }
        }

        private void Btn_register_Clicked(object sender, EventArgs e)
        {
            // The push is not awaited, so the handler returns before the page appears.
            Navigation.PushAsync(new LogInPage());
        }

        private void TapGestureRecognizer_profile_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ProfilePage(false));
        }

        private void TapGestureRecognizer_my_list_order_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ListSalesFactorCollectionPage());
        }

        private void TapGestureRecognizer_my_address_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ListAddressCustomerPage(false));
        }

        private void TapGestureRecognizer_sms_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ListSmsPage());
        }

        private void TapGestureRecognizer_about_us_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new AboutUsPage());
        }

        private void TapGestureRecognizer_change_pass_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ChangePassPage(true,""));
        }

        private async void TapGestureRecognizer_log_out_TappedAsync(object sender, EventArgs e)
        {
            PageAlert page_alert = new PageAlert("آیا برای خروج از حساب کاربریتان اطمینان دارید؟", TypeAlert.Question);
            // The handler is attached before the popup is shown, so the user's answer can be read
            // from Rtn_result when the popup closes.
            page_alert.Disappearing += PageAlert_DisappearingAsync;
            await Rg.Plugins.Popup.Services.PopupNavigation.Instance.PushAsync(page_alert, true);
        }

        private async void PageAlert_DisappearingAsync(object sender, EventArgs e)
        {
            if (((PageAlert)sender).Rtn_result)
            {
                // The persisted customer key is overwritten before the in-memory information is
                // cleared.
                Function.File.WriteToFile(Enum.VariableFile.Pk_customer, "0");
                ClearInformation();
                // The fresh MainPage is pushed before the loop runs; every page below it is removed.
                await Navigation.PushAsync(new MainPage(), true);
                // Take(Count - 1) skips the last stack entry, the MainPage just pushed. ToList
                // takes a snapshot so that removing pages does not change the collection being
                // enumerated. For example, stack [A, B, new MainPage] has count 3, so A and B are
                // removed.
                foreach (Page page_remove in Navigation.NavigationStack.Take(Navigation.NavigationStack.Count - 1).ToList())
                {
                    Navigation.RemovePage(page_remove);
                }
            }
        }
    }
}

/*
 * Loads contact details and a list of header/body entries from the API's "AboutUs" endpoint and
 * shows them on this page. The constructor starts the load, and the roll button hands the filled
 * collection to ListRollPage. A status other than 200 shows the response's "Message" as a warning.
 * An exception shows a no-connection popup, and closing that popup reloads once _type_connect has
 * become Received. A loading dialog covers each attempt and is dismissed on every shown path.
 */
using System;
using System.Collections.ObjectModel;
using System.Net;
using System.Net.Http;
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Models;
using DrariVia.Pages.Popup;
using DrariVia.Pages.Roll;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AboutUsPage : ContentPage
    {
        /// <summary>
        /// Filled by FillAsync and passed as the same instance to ListRollPage; it is cleared
        /// before each refill so a reload does not duplicate entries.
        /// </summary>
        private readonly ObservableCollection<Models.Roll> _list_roll = new ObservableCollection<Models.Roll>();
        /// <summary>
        /// Stays None until the catch path sets Received, and nothing shown resets it.
        /// </summary>
        private TypeConnect _type_connect = TypeConnect.None;
        public AboutUsPage()
        {
            InitializeComponent();
            // FillAsync is async void and not awaited, so the constructor returns before any data
            // arrives.
            FillAsync();
        }
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            if (_type_connect == TypeConnect.Received)
            {
                FillAsync();
            }
        }
        private void Btn_roll_Clicked(object sender, EventArgs e)
        {
            Navigation.PushAsync(new ListRollPage(_list_roll));
        }
        private async void FillAsync()
        {
            using (var loadingDialog = await DrariVia.Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received))
            {
                try
                {
                    var uri = new Uri(string.Format(StaticVariable.AddressApi + "AboutUs"));
                    var response = await StaticVariable.client.GetAsync(uri);
                    var responseContent = response.Content;
                    var responseString = await responseContent.ReadAsStringAsync();
                    // Only exactly 200 is treated as success; any other status, including other
                    // 2xx codes, takes the warning branch.
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var about_josn = JObject.Parse(responseString);
                        lbl_phone_support.Text = about_josn.Value<string>("phone_support");
                        lbl_whatsUp.Text = about_josn.Value<string>("mobile_support");
                        lbl_address.Text = about_josn.Value<string>("address");
                        lbl_telegram.Text = about_josn.Value<string>("telegram");
                        lbl_instagram.Text = about_josn.Value<string>("instagram");
                        // Value<string> yields null for a missing key, so an absent or empty field
                        // hides both the value label and its header.
                        if (string.IsNullOrEmpty(lbl_phone_support.Text))
                        {
                            lbl_phone_support.IsVisible = false;
                            lbl_header_phone_support.IsVisible = false;
                        }
                        if (string.IsNullOrEmpty(lbl_whatsUp.Text))
                        {
                            lbl_whatsUp.IsVisible = false;
                            lbl_header_whatsUp.IsVisible = false;
                        }
                        // If "list_roll" is absent this is null, and the foreach throws into the
                        // catch, which shows the no-connection popup.
                        var list_roll_json = about_josn.Value<JArray>("list_roll");
                        _list_roll.Clear();
                        foreach (var roll_josn in list_roll_json)
                        {
                            _list_roll.Add(new Models.Roll
                            {
                                Body = roll_josn.Value<string>("body"),
                                Header = roll_josn.Value<string>("header")
                            });
                        }
                        await loadingDialog.DismissAsync();
                    }
                    else
                    {
                        await loadingDialog.DismissAsync();
                        // A non-JSON error body makes Parse throw, which also ends in the catch.
                        var jsonObj = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(jsonObj.Value<string>("Message"), TypeAlert.Warning));
                    }
                    response.Dispose();
                    responseContent.Dispose();
                }
                catch (Exception Ex)
                {
                    await loadingDialog.DismissAsync();
                    var pop = new PageAlertNoConnection();
                    // The handler is attached before the popup is shown so that its closing is
                    // observed.
                    pop.Disappearing += PageAlertNoConnection_Disappearing;
                    // Received is set only when this call returns true, which is what enables the
                    // reload in PageAlertNoConnection_Disappearing.
                    if (await DrariVia.Function.Popup.Message_try_catchAsync(Ex))
                    {
                        _type_connect = TypeConnect.Received;
                    }
                }
            }
        }
    }
}

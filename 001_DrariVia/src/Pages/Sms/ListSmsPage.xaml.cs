/*
 * Lists the customer's SMS messages. Each time the page appears it shows a loading dialog, posts
 * the stored customer key to the CustomerSmsList service and rebinds the list to the parsed reply.
 * Choosing a row opens SmsViewPage. When the server can't be reached, closing the no-connection
 * alert runs the load again, and _type_connect records that the failed request was this fetch.
 */
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Pages.Popup;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Sms
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSmsPage : ContentPage
    {
        /// <summary>
        /// Refilled from each OK response and cleared first, so repeated loads don't duplicate
        /// rows.
        /// </summary>
        private ObservableCollection<Models.Sms> _list_sms = new ObservableCollection<Models.Sms>();
        /// <summary>
        /// The request the no-connection alert repeats when it closes; None means there is nothing
        /// to retry.
        /// </summary>
        private TypeConnect _type_connect = TypeConnect.None;

        public ListSmsPage()
        {
            InitializeComponent();
            this.Appearing += ListSmsPage_Appearing;
        }

        private void ListSmsPage_Appearing(object sender, EventArgs e)
        {
            // Reloads every time the page appears, so a message opened and read shows as read on
            // return.
            FillAsync();
        }

        /// <summary>
        /// Runs when the no-connection alert closes. It reloads only after a failed fetch, then
        /// resets to None so a later close doesn't retry again.
        /// </summary>
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            if (_type_connect == TypeConnect.Received)
            {
                FillAsync();
            }
            _type_connect = TypeConnect.None;
        }

        private void List_sms_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with index -1.
            if (e.SelectedItemIndex == -1) return;

            Navigation.PushAsync(new SmsViewPage((Models.Sms)e.SelectedItem));
            // Clearing the selection lets the same message be chosen again later.
            list_sms.SelectedItem = null;
        }

        private async void FillAsync()
        {
            var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received);

            try
            {
                var uri = new Uri(string.Format(StaticVariable.AddressApi + "CustomerSmsList"));
                // The customer key is read back from the app's file and sent as the only field,
                // Pkey.
                var json = new JObject
                {
                    {"Pkey",Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer)) }
                };
                var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");

                HttpResponseMessage response = await StaticVariable.client.PostAsync(uri, content);
                HttpContent responseContent = response.Content;
                string responseString = await responseContent.ReadAsStringAsync();

                // Only 200 counts as success; any other status is read as a JSON object whose
                // Message is shown as a warning.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    JArray list_json = JArray.Parse(responseString);
                    _list_sms.Clear();
                    foreach (JToken obj in list_json.Children())
                    {
                        _list_sms.Add(new Models.Sms
                        {
                            Pkey = obj.Value<int>("pkey"),
                            Header = obj.Value<string>("header"),
                            Body = obj.Value<string>("body"),
                            Is_priority = obj.Value<bool>("is_priority"),
                            Is_read = obj.Value<bool>("is_read")
                        });
                    }
                    // A copy is bound, so the ListView holds a snapshot rather than _list_sms
                    // itself.
                    list_sms.ItemsSource = _list_sms.ToList();
                    await loadingDialog.DismissAsync();
                }
                else
                {
                    await loadingDialog.DismissAsync();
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

                // Built before the call because its constructor hands itself to Function.Popup,
                // which shows this instance for connection errors; the handler hooked here does
                // the retry.
                PageAlertNoConnection PageAlertNoConnection = new PageAlertNoConnection();
                PageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                // True only for a connection failure or timeout; any other error has already been
                // shown as a warning and leaves nothing to retry.
                if (await Function.Popup.Message_try_catchAsync(ex))
                {
                    _type_connect = TypeConnect.Received;
                }
            }
        }
    }
}

/*
 * Shows the signed-in customer's saved addresses and lets the user add, edit, delete or, in
 * selection mode, pick one for an order. Each time the page appears, FillAsync posts the customer
 * key read from local storage and rebuilds the list from the JSON array returned. Delete is
 * two-step: the button stores the address key in a field and shows a question alert, and that
 * alert's Disappearing handler calls DeleteAsync only when the user confirmed. When a request
 * throws, the failed operation is recorded in a shared field so the retry handler knows which call
 * to repeat.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Models;
using DrariVia.Pages.Order;
using DrariVia.Pages.Popup;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Customer
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListAddressCustomerPage : ContentPage
    {
        /// <summary>
        /// Records which request last failed (fill or delete) so PageAlertNoConnection_Disappearing
        /// can repeat it; reset to None after each retry decision.
        /// </summary>
        private TypeConnect _type_connect = TypeConnect.None;
        /// <summary>
        /// Copied into every loaded address's Is_select, so the list template can tell selection
        /// mode from plain management mode.
        /// </summary>
        private bool _is_page_select;
        /// <summary>
        /// Working copy of the addresses. The ListView is given a List snapshot of it, so it must
        /// be reassigned after every change.
        /// </summary>
        private ObservableCollection<CustomerAddress> _list_customer_address = new ObservableCollection<CustomerAddress>();
        /// <summary>
        /// Key of the address awaiting delete confirmation; DeleteAsync reads it because the
        /// alert's Disappearing event carries no key.
        /// </summary>
        private int pk_del_rtn = 0;

        /// <summary>
        /// Is_page_select defaults to false; true when the page is opened to choose an address for
        /// an order.
        /// </summary>
        public ListAddressCustomerPage(bool Is_page_select = false)
        {
            InitializeComponent();
            _is_page_select = Is_page_select;
            // Hooking Appearing rather than loading once means the list is refetched after
            // returning from the add or edit page, so changes saved there show up.
            this.Appearing += ListAddressCustomerPage_Appearing;
        }

        void ListAddressCustomerPage_Appearing(object sender, System.EventArgs e)
        {
            FillAsync();
        }

        /// <summary>
        /// Replays whichever request set _type_connect. With None nothing happens, and the field is
        /// cleared so a later close does not repeat the call.
        /// </summary>
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            switch (_type_connect)
            {
                case TypeConnect.Received:
                    FillAsync();
                    break;
                case TypeConnect.Delete:
                    DeleteAsync();
                    break;
            }
            _type_connect = TypeConnect.None;
        }

        /// <summary>
        /// Rtn_result is true only when the user confirmed the question alert; any other close
        /// leaves the address in place.
        /// </summary>
        private void PageAlert_Disappearing(object sender, EventArgs e)
        {
            if ((sender as PageAlert).Rtn_result)
            {
                DeleteAsync();
            }
        }

        /// <summary>
        /// The image button's CommandParameter holds the address Pkey; the matching item is passed
        /// to the edit page, with false marking it as an existing address.
        /// </summary>
        private void Btn_edit_Clicked(object sender, EventArgs e)
        {
            int pkey = Convert.ToInt32((sender as ImageButton).CommandParameter);
            CustomerAddress address = _list_customer_address.SingleOrDefault(p => p.Pkey == pkey);

            AddressCustomerPage AddressCustomerPage = new AddressCustomerPage(false, address);
            this.Navigation.PushAsync(AddressCustomerPage);
        }

        /// <summary>
        /// A blank CustomerAddress with true tells AddressCustomerPage to create rather than edit.
        /// </summary>
        private void Btn_add_Clicked(object sender, EventArgs e)
        {
            CustomerAddress Address = new CustomerAddress();
            AddressCustomerPage AddressCustomerPage = new AddressCustomerPage(true, Address);
            this.Navigation.PushAsync(AddressCustomerPage);
        }

        private async void Btn_del_ClickedAsync(object sender, EventArgs e)
        {
            PageAlert PageAlert = new PageAlert("آیا از حذف آدرس اطمینان دارید", TypeAlert.Question);
            PageAlert.Disappearing += PageAlert_Disappearing;
            await PopupNavigation.Instance.PushAsync(PageAlert, true);
            // The key is stored in the field that PageAlert_Disappearing later hands to
            // DeleteAsync.
            pk_del_rtn = Convert.ToInt32((sender as ImageButton).CommandParameter);
        }

        /// <summary>
        /// Clearing the selection keeps rows from staying highlighted, so the same row can be
        /// tapped again.
        /// </summary>
        private void List_address_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            (sender as ListView).SelectedItem = null;
        }

        private void Btn_select_Clicked(object sender, EventArgs e)
        {

            // CommandParameter carries the address Pkey; SingleOrDefault yields null when no
            // address matches and throws if two share the key.
            int pk_select_rtn = Convert.ToInt32((sender as Button).CommandParameter);
            CustomerAddress customer_address = _list_customer_address.Where(p => p.Pkey == pk_select_rtn).SingleOrDefault();
            this.Navigation.PushAsync(new CompleteSalesFactorPage(customer_address));
        }

        /// <summary>
        /// async void: exceptions inside are handled by its own catch, and callers cannot await
        /// completion.
        /// </summary>
        private async void FillAsync()
        {
            var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received);

            try
            {
                Uri uri = new Uri(string.Format(StaticVariable.AddressApi + "CustomerAddressList"));

                // The customer key is stored as text in a local file and converted to int, e.g.
                // "42" becomes {"Pkey":42}.
                var json = new JObject()
                {
                    {"Pkey",Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer)) }
                };




                var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");

                HttpResponseMessage response = await StaticVariable.client.PostAsync(uri, content);

                HttpContent responseContent = response.Content;

                string responseString = await responseContent.ReadAsStringAsync();


                if (response.StatusCode == HttpStatusCode.OK)
                {
                    // A 200 response is expected to be a JSON array of address objects with
                    // lower-case field names.
                    JArray list_json = JArray.Parse(responseString);

                    // Clearing first keeps repeated Appearing events from duplicating entries.
                    _list_customer_address.Clear();
                    foreach (JToken obj in list_json.Children())
                    {

                        _list_customer_address.Add(new CustomerAddress
                        {
                            Address = obj.Value<string>("address"),
                            Area_code = obj.Value<string>("area_code"),
                            Is_select = _is_page_select,
                            Mobile = obj.Value<string>("mobile"),
                            Name_compelet_city_state = obj.Value<string>("name_compelet_city_state"),
                            Phone = obj.Value<string>("phone"),
                            Pkey = obj.Value<int>("pkey"),
                            Pk_city_state = obj.Value<int>("pk_city_state"),
                            Postal_code = obj.Value<string>("postal_code"),
                            Transferee = obj.Value<string>("transferee")
                        });
                    }

                    // ToList hands the view a copy, so it shows exactly what was just loaded.
                    list_address.ItemsSource = _list_customer_address.ToList();

                    await loadingDialog.DismissAsync();
                }
                else
                {
                    await loadingDialog.DismissAsync();

                    // Non-200 bodies are parsed as a JSON object whose "Message" text is shown as
                    // a warning.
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

                PageAlertNoConnection PageAlertNoConnection = new PageAlertNoConnection();
                PageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;


                // The retry target is recorded only when Message_try_catchAsync returns true.
                if (await Function.Popup.Message_try_catchAsync(ex))
                {
                    _type_connect = TypeConnect.Received;
                }
            }

        }

        private async void DeleteAsync()
        {
            // The using block disposes the loading dialog however the method exits.
            using (var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Delete))
            {

                try
                {
                    Uri uri = new Uri(string.Format(StaticVariable.AddressApi + "CustomerAddressDelete"));

                    var json = new JObject()
                    {
                        {"Pkey",pk_del_rtn }
                    };

                    var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");

                    HttpResponseMessage response = await StaticVariable.client.PostAsync(uri, content);

                    HttpContent responseContent = response.Content;

                    string responseString = await responseContent.ReadAsStringAsync();


                    if (response.StatusCode == HttpStatusCode.OK)
                    {

                        // Removing locally avoids refetching the list after a successful delete;
                        // if no item has the key, Remove gets null and the list stays unchanged.
                        _list_customer_address.Remove(_list_customer_address.FirstOrDefault(p => p.Pkey == pk_del_rtn));

                        // Reassigned because the view holds a snapshot and does not see the
                        // removal.
                        list_address.ItemsSource = _list_customer_address.ToList();

                        await loadingDialog.DismissAsync();


                    }
                    else
                    {
                        await loadingDialog.DismissAsync();

                        JObject json_error = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(json_error.Value<string>("Message"), TypeAlert.Warning), true);
                        return;
                    }


                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();
                }
                catch (Exception ex)
                {
                    await loadingDialog.DismissAsync();

                    PageAlertNoConnection PageAlertNoConnection = new PageAlertNoConnection();
                    PageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;


                    if (await Function.Popup.Message_try_catchAsync(ex))
                    {
                        // Marks delete as the call to repeat, reusing the same pk_del_rtn.
                        _type_connect = TypeConnect.Delete;
                    }
                }
            }
        }
    }
}

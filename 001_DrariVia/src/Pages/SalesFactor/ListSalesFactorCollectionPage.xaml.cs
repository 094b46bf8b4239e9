/*
 * Loads the current customer's sales factors, grouped into collections, from the web API and shows
 * the groups in a list. The constructor starts FillAsync. FillAsync posts the customer key stored
 * in a file, parses the returned JSON array into SalesFactorCollection rows that each carry their
 * own SalesFactor list, and binds the rows to the view while a loading dialog is shown. Choosing a
 * group pushes ListSalesFactorPage with that group's name and factors. When the request throws,
 * _type_connect records whether a retry was chosen, and the no-connection page's Disappearing
 * handler reads that flag to run FillAsync again.
 */
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Models;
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

namespace DrariVia.Pages.SalesFactor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSalesFactorCollectionPage : ContentPage
    {
        /// <summary>
        /// Backing store that is rebuilt on each fetch; the view is given a copy of it, not this
        /// collection itself.
        /// </summary>
        private ObservableCollection<SalesFactorCollection> _list_sales_factor = new ObservableCollection<SalesFactorCollection>();
        /// <summary>
        /// Retry flag shared between the catch block of FillAsync and
        /// PageAlertNoConnection_Disappearing: Received means reload when that page disappears, and
        /// None means do nothing.
        /// </summary>
        private TypeConnect _type_connect = TypeConnect.None;

        public ListSalesFactorCollectionPage()
        {
            InitializeComponent();
            // FillAsync is async void, so the constructor returns once its first await is reached
            // and the list fills in later.
            FillAsync();
        }

        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            // Reload only when the retry flag was set, then reset the flag so a later
            // disappearance does not fetch again.
            if (_type_connect == TypeConnect.Received)
            {
                FillAsync();
            }
            _type_connect = TypeConnect.None;
        }

        private void List_sales_factor_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection at the end of this handler raises the event again with index
            // -1 and a null item; this guard stops that second call from casting null and pushing
            // a page.
            if (e.SelectedItemIndex == -1) return;

            SalesFactorCollection row_select = (SalesFactorCollection)e.SelectedItem;
            // The detail page gets the group's name and its already loaded factors, so no further
            // request is made for that page.
            Navigation.PushAsync(new ListSalesFactorPage(row_select.Name_collection, row_select.List_sales_factor));
            list_sales_factor.SelectedItem = null;
        }

        private async void FillAsync()
        {
            // The customer key is read and converted before the try block, so an exception here is
            // not handled by the catch below.
            int pkey = Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer));
            var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received);

            try
            {
                // The endpoint is AddressApi followed by "SalesFactor", and the request body is a
                // JSON object holding only Pkey.
                var uri = new Uri(string.Format(StaticVariable.AddressApi + "SalesFactor", string.Empty));
                JObject json = new JObject();
                json.Add("Pkey", pkey);
                var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");

                var response = await StaticVariable.client.PostAsync(uri, content);
                HttpContent responseContent = response.Content;
                var responseString = await responseContent.ReadAsStringAsync();
                // Any status other than 200 is treated as a message: its body text is shown as a
                // warning instead of being parsed.
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    JArray list_json = JArray.Parse(responseString);
                    // Emptying the store first keeps a retry from appending the same groups twice.
                    _list_sales_factor.Clear();
                    foreach (var obj in list_json)
                    {
                        SalesFactorCollection row_add = new SalesFactorCollection();
                        row_add.Count_sales_factor = obj.Value<int>("count_sales_factor");
                        row_add.Count_sales_factor_order = obj.Value<int>("count_sales_factor_order");
                        row_add.Count_sales_factor_order_cancellation = obj.Value<int>("count_sales_factor_order_cancellation");
                        row_add.Count_sales_factor_order_delivery = obj.Value<int>("count_sales_factor_order_delivery");
                        row_add.Count_sales_factor_send_order = obj.Value<int>("count_sales_factor_send_order");
                        row_add.Name_collection = obj.Value<string>("name_collection");
                        row_add.pk_collection = obj.Value<int>("pk_collection");
                        row_add.Sum_sales_factor = obj.Value<Double>("sum_sales_factor");
                        row_add.Sum_sales_factor_order = obj.Value<Double>("sum_sales_factor_order");
                        row_add.Sum_sales_factor_order_cancellation = obj.Value<Double>("sum_sales_factor_order_cancellation");
                        row_add.Sum_sales_factor_order_delivery = obj.Value<Double>("sum_sales_factor_order_delivery");
                        row_add.Sum_sales_factor_send_order = obj.Value<Double>("sum_sales_factor_send_order");
                        // Each group starts with an empty list, which is filled from its nested
                        // list_sales_factor array below.
                        row_add.List_sales_factor = new ObservableCollection<Models.SalesFactor>();

                        var list_json_sales_factor = obj.Value<JArray>("list_sales_factor");
                        foreach (var row_json_sales_factor in list_json_sales_factor)
                        {
                            row_add.List_sales_factor.Add(new Models.SalesFactor
                            {
                                Address = row_json_sales_factor.Value<string>("address"),
                                Date_delivery = row_json_sales_factor.Value<string>("date_delivery"),
                                Date_sales_factor = row_json_sales_factor.Value<string>("date_sales_factor"),
                                Mobile = row_json_sales_factor.Value<string>("mobile"),
                                Name_transferee = row_json_sales_factor.Value<string>("name_transferee"),
                                Payment_name = row_json_sales_factor.Value<string>("payment_name"),
                                Payment_type = row_json_sales_factor.Value<short>("payment_type"),
                                Pkey = row_json_sales_factor.Value<int>("pkey"),
                                Postal_code = row_json_sales_factor.Value<string>("postal_code"),
                                Sales_factor_number = row_json_sales_factor.Value<int>("sales_factor_number"),
                                Status_code = row_json_sales_factor.Value<short>("status_code"),
                                Status_name = row_json_sales_factor.Value<string>("status_name"),
                                Sum_price = row_json_sales_factor.Value<Double>("sum_price"),
                                Sum_price_discount = row_json_sales_factor.Value<Double>("sum_price_discount"),
                                Tell = row_json_sales_factor.Value<string>("tell")
                            });
                        }
                        _list_sales_factor.Add(row_add);
                    }
                    // ToList hands the view a snapshot, so later changes to _list_sales_factor
                    // only appear after ItemsSource is assigned again.
                    list_sales_factor.ItemsSource = _list_sales_factor.ToList();
                    // Each branch below dismisses the loading dialog before anything else is shown
                    // or returned.
                    await loadingDialog.DismissAsync();
                }
                else
                {
                    await loadingDialog.DismissAsync();
                    await PopupNavigation.Instance.PushAsync(new PageAlert(responseString, TypeAlert.Warning));
                }

                // These disposals run only when nothing above them threw.
                content.Dispose();
                response.Dispose();
                responseContent.Dispose();
            }
            catch (Exception ex)
            {
                // The loading dialog is closed before the error handling below runs.
                await loadingDialog.DismissAsync();
                PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
                // A true result from Message_try_catchAsync sets the retry flag that
                // PageAlertNoConnection_Disappearing reads; a false result leaves the flag as it
                // was.
                if (await Function.Popup.Message_try_catchAsync(ex)) { _type_connect = TypeConnect.Received; }
            }
        }
    }
}

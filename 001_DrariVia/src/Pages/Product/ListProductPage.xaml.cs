/*
 * Shows a searchable list of products fetched from the server and lets the user open a product or
 * the current order. Each time the page appears, it posts the collection, set, model, group and
 * search text to the SearchProduct endpoint. It then rebuilds the product collection from the
 * returned JSON array and shows a copy of it in the list view. Completing a search filters that
 * loaded collection locally, without a new request. After an exception, a state flag decides
 * whether closing the no-connection popup starts another load.
 */
namespace DrariVia.Pages.Product
{
    using DrariVia.Enum;
    using DrariVia.Function;
    using DrariVia.Models;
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


    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListProductPage : ContentPage
    {
        /// <summary>
        /// Holds every product from the last load; the list view only ever receives ToList
        /// snapshots of it, so clearing or filling it does not change the screen until ItemsSource
        /// is reassigned.
        /// </summary>
        private ObservableCollection<Product_list> _list_product = new ObservableCollection<Product_list>();
        /// <summary>
        /// Group and set filters come from the constructor and are sent as-is; a null value
        /// serializes as JSON null rather than 0.
        /// </summary>
        public int? _pk_group = 0;
        public int? _pk_set = 0;
        /// <summary>
        /// Sent as pk_model and stays 0 unless assigned from outside, since nothing here sets it.
        /// </summary>
        public int _pk_model = 0;
        /// <summary>
        /// Set to Received only when a load has failed and the error helper asks for a retry; it is
        /// reset to None once the popup closes.
        /// </summary>
        private TypeConnect _type_connect = TypeConnect.None;
        public ListProductPage(string Title_input, int? Pk_group = 0, int? Pk_set = 0)
        {
            InitializeComponent();
            Title = Title_input;
            _pk_group = Pk_group;
            _pk_set = Pk_set;
            Appearing += ListProductPage_Appearing;
        }

        private void ListProductPage_Appearing(object sender, EventArgs e)
        {
            // Not awaited, so the order labels below are set at once while the product list
            // arrives later; returning from a pushed page reloads the list too.
            FillAsync();
            lbl_count_order_product.Text = StaticVariable.Information.Count_sales_factor.ToString();
            lbl_sum_order_product.Text = StringFormat.SeparatorOfFigures(StaticVariable.Information.Sum_sales_factor.ToString());
        }

        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            if (_type_connect == TypeConnect.Received)
            {
                FillAsync();
            }
            // Reset so that a later closing of the popup does not reload unless a new failure
            // armed it again.
            _type_connect = TypeConnect.None;
        }

        private void Txt_name_search_Completed(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(txt_name_search.Text))
            {
                listView_product.ItemsSource = _list_product.ToList();
            }
            else
            {
                // Case-sensitive match against products already loaded, so text typed since the
                // last load may not match what the server would return.
                listView_product.ItemsSource = _list_product.Where(p => p.Name_product.Contains(txt_name_search.Text)).ToList();
            }
        }

        private async void listView_product_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // No item is selected, as happens after the reset at the end of this handler;
            // returning here avoids handling that empty selection.
            if (e.SelectedItemIndex == -1)
                return;

            var row_product = (Product_list)listView_product.SelectedItem;
            // Rows without inventory open nothing, but their selection is still cleared below.
            if (row_product.Has_inventory)
            {
                await Navigation.PushAsync(new ProductPage(row_product.Pkey));
            }

            // Clearing the selection lets the same row be tapped again, since the event fires only
            // when the selection changes.
            listView_product.SelectedItem = null;
        }
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            _ = Navigation.PushAsync(new Order.ListOrderProductPage());
        }
        private async void FillAsync()
        {
            using (var loadingDialog = await Popup.Loading_dialogAsync(TypeloadingDialog.Received))
            {
                try
                {
                    _list_product.Clear();

                    var _uri = new Uri(string.Format(StaticVariable.AddressApi + "SearchProduct", string.Empty));
                    var _att = new JObject();
                    _att.Add("pk_collection", StaticVariable.pk_collection);
                    _att.Add("pk_set", _pk_set);
                    _att.Add("pk_model", _pk_model);
                    // Text is trimmed before it is sent, so a search made of spaces returns the
                    // same as an empty one. The server filter and the local filter in the
                    // Completed handler can therefore differ on spacing. A field never typed into
                    // sends "".
                    _att.Add("name_product", (txt_name_search.Text ?? "").Trim());
                    _att.Add("pk_group", _pk_group);

                    using (var _content = new StringContent(JsonConvert.SerializeObject(_att), Encoding.UTF8, "application/json"))
                    {
                        var _response = await StaticVariable.client.PostAsync(_uri, _content);
                        var _responseContent = _response.Content;
                        var _responseString = await _responseContent.ReadAsStringAsync();

                        // Only 200 counts as success; any other status is expected to carry a JSON
                        // object with a Message field for the warning popup.
                        if (_response.StatusCode == HttpStatusCode.OK)
                        {
                            var _list_json = JArray.Parse(_responseString);
                            foreach (var obj in _list_json)
                            {
                                _list_product.Add(new Product_list
                                {
                                    Address_pic = obj.Value<string>("address_pic"),
                                    Barcode = obj.Value<string>("barcode"),
                                    Comment = obj.Value<string>("comment"),
                                    Has_complimentary = obj.Value<bool>("has_complimentary") && obj.Value<bool?>("has_inventory") == true,
                                    Name_product = obj.Value<string>("name_product"),
                                    Pkey = obj.Value<int>("pkey"),
                                    Sales_discount_percent = obj.Value<int>("sales_discount_percent"),
                                    Sales_price1 = obj.Value<double>("sales_price1"),
                                    Sales_price2 = obj.Value<double>("sales_price2"),
                                    Has_inventory = obj.Value<bool?>("has_inventory") == true
                                });
                            }
                            listView_product.ItemsSource = _list_product.ToList();
                            await loadingDialog.DismissAsync();
                        }
                        else
                        {
                            await loadingDialog.DismissAsync();
                            var _obj = JObject.Parse(_responseString);
                            await PopupNavigation.Instance.PushAsync(new Pages.Popup.PageAlert(_obj.Value<string>("Message"), TypeAlert.Warning));
                        }

                        _response.Dispose();
                        _responseContent.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    await loadingDialog.DismissAsync();
                    Pages.Popup.PageAlertNoConnection pageAlertNoConnection = new Pages.Popup.PageAlertNoConnection();
                    pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
                    // Reload is armed only when the helper returns true; otherwise closing the
                    // popup leaves the list empty, because it was cleared before the request.
                    if (await Popup.Message_try_catchAsync(ex))
                    {
                        _type_connect = TypeConnect.Received;
                    }
                }
            }
        }
    }
}

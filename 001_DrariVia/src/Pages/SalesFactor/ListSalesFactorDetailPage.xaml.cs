/*
 * Shows the line items of one sales factor. The constructor stores the factor key and starts
 * FillAsync, which posts that key to the API, turns the returned JSON array into SalesFactorDetail
 * rows with their child lines, and binds them to the list view. A non-OK reply is shown as a
 * warning built from its Message field. If a request throws, the _type_connect flag and
 * PageAlertNoConnection_Disappearing decide whether FillAsync runs again.
 */
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Models;
using DrariVia.Pages.Popup;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using XF.Material.Forms.UI.Dialogs;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.SalesFactor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSalesFactorDetailPage : ContentPage
    {
        /// <summary>
        /// Primary key of the factor, sent to the API as Pkey on every load.
        /// </summary>
        public int _pk_sales_factor;
        /// <summary>
        /// Only used to label the page title; it may be null.
        /// </summary>
        public int? _sales_factor_number;


        ObservableCollection<SalesFactorDetail> _list_sales_factor_detail = new ObservableCollection<SalesFactorDetail>();
        /// <summary>
        /// Starting at Received means the first Disappearing event reloads the data before any
        /// catch has set the flag.
        /// </summary>
        TypeConnect _type_connect = TypeConnect.Received;//اولین اتصال به وبسرویس زدیاقت



        /// <summary>
        /// FillAsync is async void and is not awaited here, so the page opens at once and its
        /// errors are handled inside FillAsync itself.
        /// </summary>
        public ListSalesFactorDetailPage(int Pk_sales_factor, int? Sales_factor_number)
        {
            InitializeComponent();

            // Appends the number to the title set in XAML; a null number leaves a trailing space.
            Title = Title + " " + Sales_factor_number;

            _pk_sales_factor= Pk_sales_factor;
            _sales_factor_number = Sales_factor_number;

            FillAsync();
        }

        /// <summary>
        /// Reloads only while the flag is Received, then sets it to None, so later disappearances
        /// do nothing until the catch block in FillAsync sets Received again.
        /// </summary>
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            //اولین فراخوانی و پیدا کردن نوع الرت
            if (_type_connect == TypeConnect.Received)
            {
                FillAsync();
            }


            _type_connect = TypeConnect.None;

        }

        async void FillAsync()
        {



            // The using block disposes the loading dialog when FillAsync ends, on every path
            // through it.
            using (IMaterialModalPage loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received))
            {


                try
                {

                    // The endpoint is AddressApi followed by "SalesFactorDetail".
                    Uri uri = new Uri(string.Format(StaticVariable.AddressApi + "SalesFactorDetail"));


                    JObject att = new JObject();
                    // The request body is a single-field object, for example {"Pkey": 42}.
                    att.Add("Pkey", _pk_sales_factor);

                    var content = new StringContent(JsonConvert.SerializeObject(att), Encoding.UTF8, "application/json");

                    var response = await StaticVariable.client.PostAsync(uri, content);
                    HttpContent responseContent = response.Content;
                    var responseString = await responseContent.ReadAsStringAsync();

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // A successful reply must be a JSON array; each element becomes one
                        // SalesFactorDetail row.
                        JArray list_json = JArray.Parse(responseString);
                        // Clearing first keeps a reload from adding duplicate rows.
                        _list_sales_factor_detail.Clear();

                        foreach (var item in list_json)
                        {

                            SalesFactorDetail row_sales_factor_detail = new SalesFactorDetail();
                            row_sales_factor_detail.Has_basket = item.Value<bool>("has_basket");
                            row_sales_factor_detail.Has_production = item.Value<bool>("has_production");
                            row_sales_factor_detail.Is_complimentary = item.Value<bool>("is_complimentary");
                            row_sales_factor_detail.Name_product = item.Value<string>("name_product");
                            row_sales_factor_detail.Sales_amount = item.Value<double>("sales_amount");
                            row_sales_factor_detail.Sales_price1 = item.Value<double>("sales_price1");
                            row_sales_factor_detail.Sales_price2 = item.Value<double>("sales_price2");
                            row_sales_factor_detail.Sum_price = item.Value<double>("sum_price");


                            // Set for every row, so a row without children has an empty list, not
                            // null.
                            row_sales_factor_detail.List_sales_factor_detail_child = new List<SalesFactorDetailChildOutput>();
                            // Child lines are read only when has_basket or has_production is true;
                            // with both false, any list_sales_factor_detail_child in the JSON is
                            // ignored.
                            if (row_sales_factor_detail.Has_basket || row_sales_factor_detail.Has_production)
                            {
                                JArray list_json_child = item.Value<JArray>("list_sales_factor_detail_child");
                                foreach (var item_child in list_json_child)
                                {

                                    row_sales_factor_detail.List_sales_factor_detail_child.Add(
                                        new SalesFactorDetailChildOutput
                                        {
                                           Name_product_basket_child= item_child.Value<string>("name_product_basket_child"),
                                            Name_product_child= item_child.Value<string>("name_product_child"),
                                            Sales_amount_child= item_child.Value<double>("sales_amount_child"),
                                        });
                                }

                            }
                           
                            _list_sales_factor_detail.Add(row_sales_factor_detail);

                        }

                        // ToList binds a copy, so later edits to the collection reach the view
                        // only when ItemsSource is assigned again.
                        list_sales_factor_Detail.ItemsSource = _list_sales_factor_detail.ToList();

                        await loadingDialog.DismissAsync();
                    }
                    else
                    {
                        await loadingDialog.DismissAsync();
                        // An error reply is read as a JSON object, and its Message text becomes
                        // the warning.
                        JObject message = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(message.Value<string>("Message"), TypeAlert.Warning), true);
                    }

                    // These are disposed only when no exception occurs before this point.
                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();


                }
                catch (Exception ex)
                {
                    // The spinner is closed first so it does not sit over the error message.
                    await loadingDialog.DismissAsync();

                    PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                    pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                    if (await Function.Popup.Message_try_catchAsync(ex))
                    {
                        // When the error helper returns true, the flag is set so the next
                        // Disappearing event reloads the data.
                        _type_connect = TypeConnect.Received;
                    }
                }


            }



        }

    }
}

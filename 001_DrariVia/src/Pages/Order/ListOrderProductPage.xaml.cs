/*
 * Shows the customer's current order lines, fetched from the server API each time the page
 * appears, and lets the user open a line's product, delete a line after confirming, or go on to
 * checkout. FillAsync posts the collection key and the customer key read from file, rebuilds the
 * local row list from the JSON reply, and writes the row count and price total into
 * StaticVariable.Information and the labels. DeleteRowOrderAsync posts the key stored in
 * _pk_delete and then removes that row and its complimentary rows locally. When either request
 * throws, _type_connect records which call failed so the no-connection alert's Disappearing
 * handler can rerun it.
 */
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Models;
using DrariVia.Pages.Customer;
using DrariVia.Pages.Popup;
using DrariVia.Pages.Product;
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
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Order
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListOrderProductPage : ContentPage
    {
        #region variable
        /// <summary>
        /// Local copy of the order rows from the last successful load; the edit and delete handlers
        /// look rows up here by Pkey, and deletions are applied here without reloading.
        /// </summary>
        private ObservableCollection<SalesFactorDetail> _list_sales_factor_detail = new ObservableCollection<SalesFactorDetail>();
        /// <summary>
        /// Records which request failed (Received for loading, Delete for deleting), so
        /// PageAlertNoConnection_Disappearing knows what to retry; None means nothing to retry.
        /// </summary>
        private TypeConnect _type_connect = TypeConnect.None;
        /// <summary>
        /// Key of the row picked for deletion, stored here because the confirmation handler and
        /// DeleteRowOrderAsync run later and take no parameter; a retried delete reuses the same
        /// key.
        /// </summary>
        private int? _pk_delete = null;
        #endregion variable

        #region Constractor
        public ListOrderProductPage()
        {
            InitializeComponent();

            // The list reloads on every appearance, including when coming back from ProductPage or
            // LogInPage, so changes made there show up here.
            Appearing += ListOrderProductPage_Appearing;
        }
        #endregion Constractor

        #region page event
        private void ListOrderProductPage_Appearing(object sender, EventArgs e)
        {
            FillAsync();
        }
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            // Reruns only the operation recorded in the catch block; any other value does nothing.
            switch (_type_connect)
            {
                case TypeConnect.Received:
                    FillAsync();
                    break;
                case TypeConnect.Delete:
                    DeleteRowOrderAsync();
                    break;
                default:
                    break;
            }

            // Reset after dispatch so a later disappearance of an alert does not repeat the same
            // request.
            _type_connect = TypeConnect.None;
        }

        private void Img_btn_edit_Clicked(object sender, EventArgs e)
        {
            // The button's CommandParameter holds the row's Pkey, which is mapped to its product
            // key to open ProductPage.
            int pkey = Convert.ToInt32((sender as ImageButton).CommandParameter);
            SalesFactorDetail row = _list_sales_factor_detail.SingleOrDefault(p => p.Pkey == pkey);
            Navigation.PushAsync(new ProductPage(row.Pk_product));
        }
        private async void Img_btn_delete_ClickedAsync(object sender, EventArgs e)
        {
            // Saved before the question popup is shown, because the delete runs only after the
            // popup closes.
            _pk_delete = Convert.ToInt32((sender as ImageButton).CommandParameter);

            SalesFactorDetail row_delete = _list_sales_factor_detail.SingleOrDefault(p => p.Pkey == _pk_delete);

            PageAlert page = new PageAlert(" آیا از حذف سفارش " + row_delete.Name_product + " اطمینان داردید؟", TypeAlert.Question);
            // The delete waits for the popup to close; its result is read in
            // PageAlert_qustion_delete_row_order_Disappearing.
            page.Disappearing += PageAlert_qustion_delete_row_order_Disappearing;
            await PopupNavigation.Instance.PushAsync(page);
        }
        private void PageAlert_qustion_delete_row_order_Disappearing(object sender, EventArgs e)
        {
            // Rtn_result is true only when the user confirmed; otherwise the row stays and no
            // request is sent.
            if ((sender as PageAlert).Rtn_result)
            {
                DeleteRowOrderAsync();
            }
        }


        private void Btn_complete_the_order(object sender, EventArgs e)
        {
            // An empty order does nothing, so checkout never starts without rows.
            if (_list_sales_factor_detail.Count() == 0)
            {
                return;
            }

            // An unregistered user is sent to log in first; when they come back, this page appears
            // again and reloads.
            if (!StaticVariable.Information.Is_register)
            {
                Navigation.PushAsync(new LogInPage());
                return;
            }

            Navigation.PushAsync(new ListAddressCustomerPage(true));
        }
        #endregion page event

        #region Method
        #region FillAsync
        /// <summary>
        /// دریافت گردش سفارش کالا
        /// </summary>
        private async void FillAsync()
        {
            // The using block disposes the loading dialog on every path, including the catch
            // block; each path also dismisses it before showing an alert.
            using (var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received))
            {
                try
                {
                    var uri = new Uri(string.Format(StaticVariable.AddressApi + "SalesFactorDetailOrder"));

                    // The request body has the form {"Pkey": collection key, "Pkey2": customer key
                    // read from file}.
                    JObject json = new JObject();
                    json.Add("Pkey", StaticVariable.pk_collection);
                    json.Add("Pkey2", File.ReadFromFile(VariableFile.Pk_customer));

                    var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await StaticVariable.client.PostAsync(uri, content);
                    var responseContent = response.Content;

                    string responseString = await responseContent.ReadAsStringAsync();
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        var list_json = JArray.Parse(responseString);
                        // Cleared only after a successful response, so a failed load keeps the
                        // previously shown rows.
                        _list_sales_factor_detail.Clear();
                        foreach(var obj in list_json)
                        {
                            SalesFactorDetail row_sales_factor_detail = new SalesFactorDetail();
                            row_sales_factor_detail.Pkey = obj.Value<int>("pkey");
                            row_sales_factor_detail.Pk_product = obj.Value<int>("pk_product");
                            row_sales_factor_detail.Has_basket = obj.Value<bool>("has_basket");
                            row_sales_factor_detail.Has_production = obj.Value<bool>("has_production");
                            row_sales_factor_detail.Is_complimentary = obj.Value<bool>("is_complimentary");
                            row_sales_factor_detail.Pk_parent_complimentary = obj.Value<int>("pk_parent_complimentary");
                            row_sales_factor_detail.Name_product = obj.Value<string>("name_product");
                            row_sales_factor_detail.Sales_amount = obj.Value<double>("sales_amount");
                            row_sales_factor_detail.Sales_price1 = obj.Value<double>("sales_price1");
                            row_sales_factor_detail.Sales_price2 = obj.Value<double>("sales_price2");
                            row_sales_factor_detail.Sum_price = obj.Value<double>("sum_price");
                            row_sales_factor_detail.List_sales_factor_detail_child = new List<SalesFactorDetailChildOutput>();

                            // Child lines are read only for basket or production rows; all other
                            // rows keep the empty child list created above.
                            if (row_sales_factor_detail.Has_basket || row_sales_factor_detail.Has_production)
                            {
                                var list_json_child = obj.Value<JArray>("list_sales_factor_detail_child");
                                foreach (var obj_child in list_json_child)
                                {
                                    row_sales_factor_detail.List_sales_factor_detail_child.Add(new SalesFactorDetailChildOutput()
                                    {
                                        Name_product_basket_child = obj_child.Value<string>("name_product_basket_child"),
                                        Name_product_child = obj_child.Value<string>("name_product_child"),
                                        Sales_amount_child = obj_child.Value<double>("sales_amount_child")
                                    });
                                }
                            }

                            _list_sales_factor_detail.Add(row_sales_factor_detail);
                        }

                        // The view gets a List snapshot, not the observable collection, so later
                        // changes to _list_sales_factor_detail appear only when ItemsSource is
                        // assigned again.
                        list_sales_factor_Detail.ItemsSource = _list_sales_factor_detail.ToList();

                        // The totals are stored in StaticVariable.Information as well as shown;
                        // for example, two rows with sum_price 1000 and 2500 give a count of 2 and
                        // a sum of 3500, shown with digit separators.
                        StaticVariable.Information.Count_sales_factor = _list_sales_factor_detail.Count();
                        StaticVariable.Information.Sum_sales_factor = _list_sales_factor_detail.Sum(p => p.Sum_price);
                        lbl_count_order_product.Text = StaticVariable.Information.Count_sales_factor.ToString();
                        lbl_sum_order_product.Text = StringFormat.SeparatorOfFigures(StaticVariable.Information.Sum_sales_factor.ToString());

                        await loadingDialog.DismissAsync();
                    }
                    else
                    {
                        await loadingDialog.DismissAsync();

                        // A non-OK reply is expected to be a JSON object whose Message text is
                        // shown as a warning.
                        var obj = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));
                    }

                    //Dispose once your done
                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();
                }
                catch (Exception ex)
                {
                    // Any network or parsing error ends up here, after the loading dialog is
                    // dismissed.
                    await loadingDialog.DismissAsync();

                    PageAlertNoConnection page = new PageAlertNoConnection();
                    page.Disappearing += PageAlertNoConnection_Disappearing;
                    // A retry is armed only when Message_try_catchAsync returns true; otherwise
                    // _type_connect stays None and nothing reruns.
                    if (await Function.Popup.Message_try_catchAsync(ex))
                    {
                        _type_connect = TypeConnect.Received;
                    }
                }
            }
        }
        #endregion FillAsync

        #region DeleteRowOrderAsync
        /// <summary>
        /// حذف سفارش کالا
        /// </summary>
        private async void DeleteRowOrderAsync()
        {
            using (var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Delete))
            {
                try
                {
                    var uri = new Uri(string.Format(StaticVariable.AddressApi + "SalesFactorDetailDelete"));

                    JObject json = new JObject();
                    // Sends the key chosen in Img_btn_delete_ClickedAsync; the same key is used
                    // again when a failed delete is retried.
                    json.Add("Pkey", _pk_delete);

                    var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                    HttpResponseMessage response = await StaticVariable.client.PostAsync(uri, content);
                    var responseContent = response.Content;

                    string responseString = await responseContent.ReadAsStringAsync();
                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Local removal happens only after the server reports OK, so the list
                        // stays in step with the server.
                        SalesFactorDetail row_delete = _list_sales_factor_detail.SingleOrDefault(p => p.Pkey == _pk_delete);
                        // Complimentary rows whose parent is the deleted row are collected before
                        // removal, so they can be removed along with it.
                        List<SalesFactorDetail> list_delete_complimentary = _list_sales_factor_detail.Where(p => p.Pk_parent_complimentary == _pk_delete).ToList();
                        _list_sales_factor_detail.Remove(row_delete);

                        foreach (SalesFactorDetail row_delete_complimentary in list_delete_complimentary)
                        {
                            _list_sales_factor_detail.Remove(row_delete_complimentary);
                        }

                        // Assigned again because ItemsSource holds a snapshot list and does not
                        // follow the collection.
                        list_sales_factor_Detail.ItemsSource = _list_sales_factor_detail.ToList();
                        // The count drops by the deleted row plus its complimentary rows; for
                        // example, a row with two complimentary rows lowers the count by 3.
                        StaticVariable.Information.Count_sales_factor -= 1 + list_delete_complimentary.Count;
                        StaticVariable.Information.Sum_sales_factor -= row_delete.Sum_price;
                        lbl_count_order_product.Text = StaticVariable.Information.Count_sales_factor.ToString();
                        lbl_sum_order_product.Text = StringFormat.SeparatorOfFigures(StaticVariable.Information.Sum_sales_factor.ToString());
                        
                        await loadingDialog.DismissAsync();
                    }
                    else
                    {
                        await loadingDialog.DismissAsync();

                        var obj = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));
                    }

                    //Dispose once your done
                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();
                }
                catch (Exception ex)
                {
                    await loadingDialog.DismissAsync();

                    PageAlertNoConnection page = new PageAlertNoConnection();
                    page.Disappearing += PageAlertNoConnection_Disappearing;
                    if (await Function.Popup.Message_try_catchAsync(ex))
                    {
                        // Marks the delete for retry, reusing the unchanged _pk_delete when the
                        // no-connection alert disappears.
                        _type_connect = TypeConnect.Delete;
                    }
                }
            }
        }
        #endregion DeleteRowOrderAsync
        #endregion
    }
}

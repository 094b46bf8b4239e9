/*
 * Shows one product and lets the customer choose how much of it to order. The constructor sets the
 * item templates and starts FillAsync. FillAsync posts the collection, product and customer keys
 * to the Product endpoint, copies the reply into _product, and fills the labels, picture carousel,
 * basket list and description list. The plus and minus buttons, for the whole product or for each
 * basket, change amounts by _step_order and then call Calc_sum_price. Calc_sum_price recomputes
 * the total amount and price and calls Calc_complimentary to redraw the reward tiers. When loading
 * fails, _type_connect records what to retry once the no-connection alert disappears.
 */
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Models;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Rg.Plugins.Popup.Services;
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Product
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProductPage : TabbedPage
    {
        /// <summary>
        /// Only the product key is passed in. All other data arrives through FillAsync, which is
        /// not awaited, so the page shows at once and fills in when the reply comes back.
        /// </summary>
        public ProductPage(int Pk_product)
        {
            InitializeComponent();
            Carousel_slide.ItemTemplate = LoadDataTemplate();
            CollectionView_product_basket.ItemTemplate = basketItemTemplate;
            list_information.ItemTemplate = new DataTemplate(new DescriptionTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
            _pk_product = Pk_product;
            // FillAsync builds its request from the _pk_product field rather than from its
            // argument, so the field must be set on the line before this call.
            FillAsync(_pk_product);
        }

        #region [ Variable ]
        private int _pk_product;
        /// <summary>
        /// Copied from the reply's step_order. Every plus and minus handler moves an amount by
        /// exactly this value.
        /// </summary>
        private double _step_order;
        private Models.Product _product = new Models.Product();
        /// <summary>
        /// Total amount being ordered. For a product with baskets, Calc_sum_price replaces it with
        /// the sum of the basket amounts, so it never drifts from the baskets.
        /// </summary>
        private double _sales_amount = 0;
        /// <summary>
        /// Price of the amount that was already in the customer's order when the page loaded. It is
        /// used to leave this product out of the order totals shown at the bottom.
        /// </summary>
        private double _sum_price_old = 0;
        /// <summary>
        /// Unit price for the line total, taken from sales_price2 once the reply arrives.
        /// </summary>
        private double _sales_price2_result;
        /// <summary>
        /// The value -1 means no offer is currently selected. It is compared against every new
        /// selection to decide whether to redraw, so it starts at -2, which no selection takes,
        /// and the first call draws the offers.
        /// </summary>
        private int index_complimentary = -2;
        private double _count_complimentary = 0;
        /// <summary>
        /// Reset to -1 each time Calc_complimentary draws a new tier.
        /// </summary>
        private int _type_complimentary = -1;
        /// <summary>
        /// Names the request that failed, so PageAlertNoConnection_Disappearing knows whether to
        /// reload or resend. None means there is nothing to retry.
        /// </summary>
        private TypeConnect _type_connect = TypeConnect.None;
        #endregion

        #region [ Button ]
        private void btn_add_count_Clicked(object sender, EventArgs e)
        {
            // The limit is checked before adding. For example, with Max_order 10, step 2 and
            // amount 9, the result would be 11, so the click changes nothing.
            if ((_sales_amount + _step_order) <= _product.Max_order)
            {
                _sales_amount += _step_order;
                Calc_sum_price();
            }
        }

        private void btn_minus_count_Clicked(object sender, EventArgs e)
        {
            // The test is strictly greater than zero, so this button never takes the whole-product
            // amount to zero. With step 1 and amount 1 the click is ignored.
            if ((_sales_amount - _step_order) > 0)
            {
                _sales_amount -= _step_order;
                Calc_sum_price();
            }
        }



        /// <summary>
        /// CommandParameter carries the basket key. Single throws if no basket, or more than one,
        /// has that key.
        /// </summary>
        private void imgBtn_add_count_basket(object sender, EventArgs e)
        {
            // ایدی سبد خرید را الحاق می کنیم
            int pk_product_basket = Convert.ToInt32(((ImageButton)sender).CommandParameter);
            // مقدار فعلی سبد خرید محصول را می خوانیم
            Product_basket product_Basket = _product.List_product_basket.Where(p => p.Pk_product_basket == pk_product_basket).Single();
            // اگر مقدار جدید از حداکثر سفارش بیشتر نبود
            if (product_Basket.Sales_factor_amount + _step_order <= _product.Max_order)
            {
                // The limit applies to this basket's amount on its own. The total across all
                // baskets is summed afterwards in Calc_sum_price and is not compared with
                // Max_order there.
                _product.List_product_basket.Where(p => p.Pk_product_basket == pk_product_basket).Single().Sales_factor_amount += _step_order;
                Calc_sum_price();
            }
        }

        private void imgBtn_minus_count_basket_Clicked(object sender, EventArgs e)
        {
            int pkey = Convert.ToInt32(((ImageButton)sender).CommandParameter);
            Product_basket product_Basket = _product.List_product_basket.Where(p => p.Pk_product_basket == pkey).Single();
            // Unlike the whole-product minus button, a basket may go down to exactly zero, so some
            // baskets can be left empty while others are ordered.
            if ((product_Basket.Sales_factor_amount - _step_order) >= 0)
            {
                _product.List_product_basket.Where(p => p.Pk_product_basket == pkey).Single().Sales_factor_amount -= _step_order;
                Calc_sum_price();
            }
        }

        private void btn_register_Clicked(object sender, EventArgs e)
        {
            RegisterAsync();
        }
        #endregion

        #region [ Page ]
        /// <summary>
        /// Runs when the no-connection alert closes. Received reloads the product and Send repeats
        /// RegisterAsync. The flag is reset to None afterwards, so a later closing does nothing
        /// unless a new failure sets it again.
        /// </summary>
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            switch (_type_connect)
            {
                case TypeConnect.Received:
                    FillAsync(_pk_product);
                    break;
                case TypeConnect.Send:
                    RegisterAsync();
                    break;
            }
            _type_connect = TypeConnect.None;
        }
        #endregion



        #region [ TapGesture ]
        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            Navigation.PushAsync(new Order.ListOrderProductPage());
        }
        #endregion

        #region [ FUNCTION ASYNC ]
        /// <summary>
        /// Because the method is async void, failures cannot reach the caller; the catch below
        /// handles them instead. Each path dismisses the loading dialog itself before showing any
        /// alert.
        /// </summary>
        private async void FillAsync(int Pk_product)
        {

            using (var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received))
            {
                try
                {
                    #region [ api ]
                    //داده های دریافتی
                    Uri requestUri = new Uri(string.Format(StaticVariable.AddressApi + "Product"));
                    JObject json = new JObject();
                    json.Add("Pkey", StaticVariable.pk_collection);// کولکشن ایدی
                    json.Add("Pkey2", _pk_product);// محصول ایدی
                    // The customer key is read from a stored file as text. Text that is not a
                    // whole number makes Convert.ToInt32 throw, which ends in the catch branch.
                    json.Add("Pkey3", Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer)));// مشتری ایدی
                    //ایجاد محتوای جی سن
                    var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                    //انتظار برای دریافت وب سرویس
                    var response = await StaticVariable.client.PostAsync(requestUri, content);
                    //محتوای برگشتی از وب سرویس
                    var responseContent = response.Content;
                    //استرینگ داده های دریافتی
                    var responseString = await responseContent.ReadAsStringAsync();
                    #endregion
                    // اگر وب سرویس خروجی شاموفقیت انجام شده بود
                    if (response.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        // Only an OK reply is read as product data. Missing arrays in it would
                        // make the foreach loops below throw and fall into the catch.
                        JObject json_data = JObject.Parse(responseString);
                        // اطلاعات دریافت شده را به مدل شیء می دهیم
                        _product.Name_product = json_data.Value<string>("name_product");
                        _product.Inventory = json_data.Value<Double>("inventory");
                        _product.Is_weight = json_data.Value<bool>("is_weight");
                        _product.Max_order = json_data.Value<Double>("max_order");
                        _product.Sales_discount_percent = json_data.Value<int>("sales_discount_percent");
                        _product.Sales_factor_amount = json_data.Value<Double>("sales_factor_amount");
                        _product.Sales_price1 = json_data.Value<Double>("sales_price1");
                        _product.Sales_price2 = json_data.Value<Double>("sales_price2");
                        _product.Step_order = json_data.Value<Double>("step_order");
                        // Kept in a field so the button handlers use the step directly.
                        _step_order = _product.Step_order;

                        #region [ list_product_basket ]
                        // سبد های محصول را می خوانیم
                        JArray list_json_basket = json_data.Value<JArray>("list_product_basket");
                        // لیست سبد محصول 
                        _product.List_product_basket = new System.Collections.ObjectModel.ObservableCollection<Product_basket>();
                        // هر سبد را در یک شیء می خوانیم
                        foreach (JToken row_basket in list_json_basket)
                        {
                            // Each basket row keeps its own Sales_factor_amount. The basket
                            // buttons change this value, and Calc_sum_price adds the values up.
                            _product.List_product_basket.Add(new Product_basket
                            {
                                Inventory = row_basket.Value<Double>("inventory"),
                                Name_basket = row_basket.Value<string>("name_basket"),
                                Pk_product_basket = row_basket.Value<int>("pk_product_basket"),
                                Sales_factor_amount = row_basket.Value<Double>("sales_factor_amount"),
                            });
                        }
                        #endregion

                        #region [ list_product_complimentary ]
                        // اشانتیون را می خوانیم
                        JArray list_json_complimentary = json_data.Value<JArray>("list_product_complimentary");
                        // لیست اشانتیونها
                        _product.List_product_complimentary = new System.Collections.ObjectModel.ObservableCollection<Product_complimentary>();
                        // هر اشانتیون را در یک شیء می خوانیم
                        foreach (JToken row_complimentary in list_json_complimentary)
                        {
                            _product.List_product_complimentary.Add(new Product_complimentary
                            {
                                Amount = row_complimentary.Value<Double>("amount"),
                                Discount_type = row_complimentary.Value<int>("discount_type"),
                                Max_count = row_complimentary.Value<Double>("max_count"),
                                Min_count = row_complimentary.Value<Double>("min_count"),
                                Name_product_compelet_complimentary = row_complimentary.Value<string>("name_product_compelet_complimentary"),
                                Pk_product_basket_complimentary = row_complimentary.Value<int>("pk_product_basket_complimentary"),
                                Pk_product_complimentary = row_complimentary.Value<int>("pk_product_complimentary"),
                                Comment = row_complimentary.Value<string>("comment"),
                            });
                        }
                        #endregion

                        #region [ list_description ]
                        // توضیحات را می خوانیم
                        JArray list_json_description = json_data.Value<JArray>("list_product_description");
                        // لیست توضیحات
                        _product.List_product_description = new System.Collections.ObjectModel.ObservableCollection<Product_description>();
                        // هر توضیحات را در یک شیء می خوانیم
                        foreach (JToken row_description in list_json_description)
                        {
                            _product.List_product_description.Add(new Product_description
                            {
                                Body_description = row_description.Value<string>("body_description"),
                                Capacity_description = row_description.Value<int>("capacity_description"),
                                Titr_description = row_description.Value<string>("titr_description"),
                            });
                        }
                        // از لیست اطلاعات ما یک آرایه درست می کنیم
                        list_information.ItemsSource = _product.List_product_description.ToList();
                        #endregion

                        #region [ List_product_pic ]
                        // تصاویر را می خوانیم
                        JArray list_json_pic = json_data.Value<JArray>("list_product_pic");
                        // لیست تصاویر
                        _product.List_product_pic = new System.Collections.ObjectModel.ObservableCollection<Product_pic>();
                        // هر تصویر را در یک شیء می خوانیم
                        foreach (JToken row_pic in list_json_pic)
                        {
                            _product.List_product_pic.Add(new Product_pic
                            {
                                Address_pic = row_pic.Value<string>("address_pic"),
                                Capacity_pic = row_pic.Value<int>("capacity_pic"),
                            });
                        }
                        // از لیست تصاویر ما یک آرایه درست می کنیم
                        Carousel_slide.ItemsSource = _product.List_product_pic.ToList();
                        // اگر لیست تصاویر بیشتر از یک عدد بود
                        if (_product.List_product_pic.Count() > 1)
                        {
                            // تایمر تغییر مکان تصاریی را اجرا می کنیم
                            Device.StartTimer(TimeSpan.FromSeconds(15), () => {
                                // The timer ends once the page has left the navigation stack.
                                if (Parent == null)
                                    return false;
                                // Moves one slide every 15 seconds and wraps around. With three
                                // pictures the position goes 0, 1, 2, 0. A single picture never
                                // starts the timer.
                                if (Carousel_slide.Position < _product.List_product_pic.Count() - 1)
                                {
                                    Carousel_slide.Position += 1;
                                }
                                else
                                {
                                    Carousel_slide.Position = 0;
                                }
                                // Returning true keeps the timer repeating while the page is open.
                                return true;// true for repeating
                            });
                        }
                        #endregion

                        #region [ product_complete ]
                        // نام محصول
                        lbl_name_product.Text = _product.Name_product;
                        // مبلغ و درصد تخفیف
                        lbl_sales_price1.Text = _product.Sales_price1_format;
                        lbl_sales_price2.Text = _product.Sales_price2_format;
                        lbl_discount_percent.Text = _product.Sales_discount_percent_format;
                        _sales_price2_result = _product.Sales_price2;
                        // اگر سبد محصول وجود داشت
                        if (_product.List_product_basket.Count() != 0)
                        {
                            // With baskets, amounts are set per basket, so the whole-product
                            // buttons are hidden. The starting total comes from the server's
                            // Sales_factor_amount.
                            btn_add_count.IsVisible = false;
                            btn_minus_count.IsVisible = false;
                            _sales_amount = _product.Sales_factor_amount;
                            CollectionView_product_basket.ItemsSource = _product.List_product_basket.ToList();
                            // Each basket row gets 45 units of height. Three baskets give a list
                            // 135 high, so the list shows all rows without scrolling on its own.
                            CollectionView_product_basket.HeightRequest = _product.List_product_basket.Count() * 45;
                        }
                        else
                        {
                            // Without baskets the basket section is hidden, and the whole-product
                            // buttons stay in use.
                            grid_sabad_kala.IsVisible = false;
                        }
                        // اگر مقدار خاص
                        if (_product.Sales_factor_amount != 0)
                        {
                            // A nonzero amount means the product is already in the customer's
                            // order, so the page starts from that amount instead of zero.
                            _sales_amount = _product.Sales_factor_amount;
                        }
                        // محاسبه تعدادت و مبلغ نهایی
                        lbl_count.Text = _sales_amount.ToString();
                        // This runs before the order summary below. For basket products it
                        // replaces _sales_amount with the basket sum, and that sum is what gets
                        // subtracted.
                        Calc_sum_price();
                        // سفارش های محصول
                        if (_product.Sales_factor_amount != 0)
                        {
                            // محاسبه اطلاعات محصول
                            _sum_price_old = _sales_amount * _sales_price2_result;
                            // The product's old line price is removed from the order total. For
                            // example, a total of 500000 with amount 2 at 100000 shows 300000, and
                            // the count drops by one.
                            lbl_sum_order_product.Text = StringFormat.SeparatorOfFigures((StaticVariable.Information.Sum_sales_factor - _sum_price_old).ToString());
                            lbl_count_order_product.Text = (StaticVariable.Information.Count_sales_factor - 1).ToString();
                        }
                        else
                        {
                            // The product is not in the order yet, so the stored totals are shown
                            // unchanged.
                            lbl_sum_order_product.Text = StringFormat.SeparatorOfFigures((StaticVariable.Information.Sum_sales_factor).ToString());
                            lbl_count_order_product.Text = (StaticVariable.Information.Count_sales_factor).ToString();
                        }
                        #endregion
                        await loadingDialog.DismissAsync();
                    }
                    else
                    {
                        await loadingDialog.DismissAsync();
                        JObject JObject_response = JObject.Parse(responseString);
                        // An error reply is expected to be JSON with a Message field. That text is
                        // shown as a warning alert.
                        await PopupNavigation.Instance.PushAsync(new Popup.PageAlert(JObject_response.Value<string>("Message"), TypeAlert.Warning));
                    }

                    // These disposals run only when no exception occurred earlier in the try
                    // block.
                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();
                }
                catch (Exception e)
                {
                    await loadingDialog.DismissAsync();

                    // رویداد اجرا شدن صفحه هشدار
                    Popup.PageAlertNoConnection pageAlertNoConnection = new Popup.PageAlertNoConnection();
                    // The retry handler is attached before the message is shown, so closing the
                    // alert can trigger a reload.
                    pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                    //نمایش پیغام
                    if (await Function.Popup.Message_try_catchAsync(e))
                    {
                        // A retry is marked only when Message_try_catchAsync returns true.
                        // Otherwise the Disappearing handler finds None and does nothing.
                        _type_connect = TypeConnect.Received;
                    }
                }
            }
        }
        #endregion

        #region [ Function ]
        // محاسبه مجموع قیمت
        private void Calc_sum_price()
        {
            // اگر سبد خرید وجود داشت
            if (_product.List_product_basket.Count() != 0)
            {
                // محاسبه مجمومع کل حجم درخواست محصول
                _sales_amount = _product.List_product_basket.Sum(p => p.Sales_factor_amount);
                // نمایش دوباره سبدها
                CollectionView_product_basket.ItemsSource = _product.List_product_basket.ToList();
            }
            // Rewards are worked out after the amount is final, because tier selection reads
            // _sales_amount.
            Calc_complimentary();
            lbl_count.Text = _sales_amount.ToString();
            lbl_sum_price.Opacity = 0;
            // The total is the unit price times the amount, rounded to a whole number and then
            // grouped with separators. For example, 1.5 × 120000 gives 180000.
            lbl_sum_price.Text = StringFormat.SeparatorOfFigures(Math.Round((_sales_price2_result * _sales_amount), 0).ToString());
            // The label is set to opacity 0 first and faded back in over 1000 ms, so each change
            // of amount visibly refreshes the total.
            lbl_sum_price.FadeTo(1, 1000, Easing.SinInOut);
        }

        // اشانتیون
        private void Calc_complimentary()
        {
            // With offers, the selected tier is the first one in list order whose Min_count to
            // Max_count range holds the amount. If none holds it and the amount is above the
            // largest Max_count, the tier with that Max_count is taken. Otherwise nothing is
            // selected (-1). For tiers 1–5 and 6–10: amount 3 selects the first tier, 12 selects
            // the second, and 0.5 or 5.5 selects none. The stack is redrawn only when this index
            // changes.
            if (_product.List_product_complimentary.Count() == 0)
            {
                stack_complimentary.IsVisible = false;
            }
            else
            {
                // ایندکس اشانتیونی که با شرایت همخوانی دارد را در این متغیر می گذاریم
                int index = -1;
                // اگر بین سقف و کف تعداد اشانتیون ثبت شده بود
                if (_product.List_product_complimentary.Where(p => p.Min_count <= _sales_amount & p.Max_count >= _sales_amount).Count() != 0)
                {
                    // این اشانتیون را بر می گردانیم
                    index = _product.List_product_complimentary.IndexOf(_product.List_product_complimentary.Where(p => p.Min_count <= _sales_amount & p.Max_count >= _sales_amount).First());
                }
                else
                {
                    // بزرگترین اشانتیون را می خوانیم
                    Product_complimentary product_Complimentary = _product.List_product_complimentary.OrderByDescending(p => p.Max_count).First();
                    // اگر حداکثر اشانتیون از حجم محصول کمتر بود
                    if (product_Complimentary.Max_count < _sales_amount)
                    {
                        // بزرگترین اشانتیون را می خوانیم
                        index = _product.List_product_complimentary.IndexOf(product_Complimentary);
                    }
                }
                // اگر اشانتینون هم با ایندکذی قبلی نداشت
                if (index != index_complimentary)
                {
                    // چیز های داخل مجموعه را تمیز می کنیم
                    stack_complimentary.Children.Clear();
                    // ایندکس جدید را می گذاریم
                    index_complimentary = index;
                    // A new tier is always drawn, even with the same reward count and type.
                    _type_complimentary = -1;
                    // اگر ایندکس پیدا شده درست بود
                    if (index_complimentary != -1)
                    {
                        // The selected tier comes first, with its own highlighted style and its
                        // Comment as text.
                        Label lbl_eshantion_select = new Label();
                        lbl_eshantion_select.Style = (Style)Application.Current.Resources["style_lbl_eshantion_select"];
                        lbl_eshantion_select.Text = _product.List_product_complimentary[index_complimentary].Comment;
                        stack_complimentary.Children.Add(lbl_eshantion_select);
                    }

                    // سایر اشانتیون ها را می خوانیم
                    var list = _product.List_product_complimentary.Where(p => p.Min_count > _sales_amount).OrderBy(p => p.Min_count).ToList();
                    // اگر سایر اشانتیون ها وجود نداشت و خود اشانتیونی هم نداشتیم
                    if (index_complimentary == -1 & list.Count() == 0)
                    {
                        // Hidden when no tier is selected and no higher tier is left to show.
                        stack_complimentary.IsVisible = false;
                    }
                    // Upcoming tiers are those whose Min_count is above the current amount,
                    // smallest first. Each is dimmed to 0.6 and followed by a separator line. With
                    // tiers starting at 1, 6 and 11 and amount 3, the tiers at 6 and 11 are
                    // listed.
                    foreach (var item in list)
                    {
                        Label lbl_eshantion_other = new Label();
                        lbl_eshantion_other.Style = (Style)Application.Current.Resources["style_lbl_eshantion_other"];
                        lbl_eshantion_other.Text = item.Comment;
                        lbl_eshantion_other.Opacity = 0.6;
                        stack_complimentary.Children.Add(lbl_eshantion_other);

                        BoxView boxView = new BoxView();
                        boxView.Style = (Style)Application.Current.Resources["BoxView_Line"];
                        stack_complimentary.Children.Add(boxView);
                    }
                }
                // Called on every recalculation while offers exist, even when the index is
                // unchanged and nothing was redrawn.
                Set_complimentaryAsync();
            }
        }
        #endregion
    }
}

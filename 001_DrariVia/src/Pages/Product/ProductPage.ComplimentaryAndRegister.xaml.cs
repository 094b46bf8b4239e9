/*
 * Applies the selected complimentary tier of a product to the price and reward widgets on the
 * product page, and sends the finished order to the server. Set_complimentaryAsync reads
 * index_complimentary, _sales_amount and _product. It writes the shared fields
 * _count_complimentary, _type_complimentary and _sales_price2_result, which RegisterAsync later
 * puts into the request body, so the tier must be applied before registering for the sent price
 * and reward to match the screen. RegisterAsync posts the amounts, prices, basket rows and reward
 * keys as JSON. On success it stores the returned customer key in a file, updates the running
 * sales totals and closes the page.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DrariVia.Enum;
using DrariVia.Function;
using DrariVia.Models;
using DrariVia.Pages.Popup;
using Rg.Plugins.Popup.Services;

namespace DrariVia.Pages.Product
{
    public partial class ProductPage : TabbedPage
    {
        /*--------------------------Set_complimentary---------------*/
        private async void Set_complimentaryAsync()
        {
            // Index -1 means no tier applies. The price falls back to the product's own second
            // price, every reward widget is hidden and the type becomes -1, so a later call with a
            // tier of another type is not skipped as unchanged.
            if (index_complimentary == -1) //حالت نبودن جایزه
            {
                _count_complimentary = 0;
                _sales_price2_result = _product.Sales_price2;

                lbl_sales_price2.Text = StringFormat.SeparatorOfFigures(_sales_price2_result.ToString()); //برچسب نمایش قیمت های جدید
                lbl_discount_percent.Text = _product.Sales_discount_percent_format;

                img_count_complimentary.IsVisible = false;
                lbl_count_complimentary.IsVisible = false;
                frame_complimentary_other_product.IsVisible = false;


                _type_complimentary = -1;
                return;
            }


            /*Prepare_Var_Public*/
            var row_complimentary = _product.List_product_complimentary[index_complimentary];
            // Starts at one, so unless the last-tier rule below applies, the reward is granted
            // once however far the amount exceeds Min_count.
            double count_reapet = 1; //تعداد دفعاتی که قابل دوباره اجرت شدن است
            // If no tier has a Max_count above the sales amount, the current tier is the last one,
            // so the reward repeats once per full Min_count. For example, 25 units with Min_count
            // 10 gives Floor(2.5) = 2 repeats. A percentage (type 2) is given once.
            if (row_complimentary.Discount_type != 2 && _product.List_product_complimentary.Where(p => p.Max_count > _sales_amount).Count() == 0) //، چک کردم که در سطوح هدیه بعدی، باز هم سرهم شدن جایزه ها ممکن هست یا خیر
            {
                count_reapet = Math.Floor(_sales_amount / row_complimentary.Min_count);
            }
            

            // Skips every redraw and animation when the same reward type and total are already
            // shown, so repeated calls for amounts inside one tier do not replay the shake and
            // fade effects.
            if (_count_complimentary == count_reapet * row_complimentary.Amount && _type_complimentary == row_complimentary.Discount_type)
                return;
            // The product of repeats and Amount is stored for all four types alike; a percentage
            // tier always has one repeat, so its percent stays as given.
            _count_complimentary = count_reapet * row_complimentary.Amount;
            _type_complimentary = row_complimentary.Discount_type;

            /*Choice_DiscountType*/
            switch (_type_complimentary)
            {
                // Fixed discount: the reward total is subtracted from the second price, and the
                // shown percent is measured against the first price. For example, Sales_price1
                // 1000, Sales_price2 900 and a total of 100 give 800 and 100 - 80000/1000 = 20,
                // shown as 20%. Convert.ToInt16 rounds a fractional percent to a whole number.
                case 1: //تخفیف روی مبلغ کالا
                    /*price_result/be_sales_show*/
                    _sales_price2_result = _product.Sales_price2 - _count_complimentary;

                    /*lbl_income/be_sales_show*/
                    lbl_sales_price2.Text = StringFormat.SeparatorOfFigures(_sales_price2_result.ToString());
                    await lbl_sales_price2.FadeTo(1, 500, Easing.SinInOut);

                    /*percent_takhfif*/
                    short percent_takhfif = Convert.ToInt16(100.0 - (_sales_price2_result * 100) / _product.Sales_price1);
                    // A zero result means the discounted price equals the first price, so the
                    // percent label is cleared instead of showing 0%.
                    if (percent_takhfif == 0)
                    {
                        lbl_discount_percent.Text = "";
                    }
                    else
                    {
                        lbl_discount_percent.Text = percent_takhfif + "%";
                        await lbl_discount_percent.FadeTo(1, 500, Easing.SinIn);
                    }


                    /*complimenatray_box/be_sales_show*/
                    frame_complimentary_other_product.IsVisible = false;
                    img_count_complimentary.IsVisible = false;
                    lbl_count_complimentary.IsVisible = false;
                    break;
                // Percentage discount: the total is taken as a percent off the second price, so 10
                // on a price of 900 gives 90 * 900 / 100 = 810. Convert.ToInt32 rounds any
                // fraction, with halves going to the even neighbour.
                case 2: //تخفیف بصورت درصدی
                    /*price_result/be_sales_show*/
                    _sales_price2_result = Convert.ToInt32(((100.0 - _count_complimentary) * _product.Sales_price2) / 100);

                    /*lbl_income/be_sales_show*/
                    lbl_sales_price2.Text = StringFormat.SeparatorOfFigures(_sales_price2_result.ToString());
                    await lbl_sales_price2.FadeTo(1, 500, Easing.SinInOut);

                    /*baraye_namayesh_be_forooshandeh*/
                    if (_count_complimentary == 0)
                    {
                        lbl_discount_percent.Text = "";
                    }
                    else
                    {
                        lbl_discount_percent.Text = _count_complimentary.ToString() + "%";
                        await lbl_discount_percent.FadeTo(1, 500, Easing.SinInOut);
                    }


                    /*complimenatray_box/be_sales_show*/
                    frame_complimentary_other_product.IsVisible = false;
                    img_count_complimentary.IsVisible = false;
                    lbl_count_complimentary.IsVisible = false;
                    break;
                // Cash reward: the price stays at the second price and the product's own discount
                // text is restored, while the reward amount appears in the counter badge.
                case 3: //جایزه نقدی
                    /*price_result/be_sales_show*/
                    _sales_price2_result = _product.Sales_price2;

                    /*lbl_income/be_sales_show*/
                    lbl_sales_price2.Text = StringFormat.SeparatorOfFigures(_sales_price2_result.ToString());

                    /*complimenatray_box/be_sales_show*/
                    lbl_discount_percent.Text = _product.Sales_discount_percent_format;
                    frame_complimentary_other_product.IsVisible = false;

                    // A hidden badge is being shown for the first time, so it gets a shake of
                    // shrinking side-to-side moves before its number appears. The last move ends
                    // at 2, so TranslationX is set back to 0 to leave the badge in place.
                    if (img_count_complimentary.IsVisible==false)//جایزه وجود نداشته و یا جایزه برای یک کالای متفاوت وجود دارد
                    {
                        img_count_complimentary.IsVisible = true;
                        await img_count_complimentary.TranslateTo(-15, 0, 50);
                        await img_count_complimentary.TranslateTo(15, 0, 50);
                        await img_count_complimentary.TranslateTo(-9, 0, 50);
                        await img_count_complimentary.TranslateTo(9, 0, 50);
                        await img_count_complimentary.TranslateTo(-5, 0, 50);
                        await img_count_complimentary.TranslateTo(5, 0, 50);
                        await img_count_complimentary.TranslateTo(-2, 0, 50);
                        await img_count_complimentary.TranslateTo(2, 0, 50);
                        img_count_complimentary.TranslationX = 0;
                        lbl_count_complimentary.IsVisible = true;

                        lbl_count_complimentary.Text = _count_complimentary.ToString();    
                    }
                    else//تغییر سایز یا مبلغ جایزه مشابه
                    {
                        // The badge is already visible, so only its number changes and fades in,
                        // without shaking again.
                        lbl_count_complimentary.Text = _count_complimentary.ToString();
                        await lbl_count_complimentary.FadeTo(1, 500, Easing.SinInOut);
                    }
                    break;
                // Product reward: the price and discount text stay as for the plain product and
                // the badge is hidden. The frame then shows a plus sign, the free quantity and the
                // name of the complimentary product, and shakes the same way as the cash badge.
                case 4: //جایزه کالا
                    /*price_result/be_sales_show*/
                    _sales_price2_result = _product.Sales_price2;

                    /*lbl_income/be_sales_show*/
                    lbl_sales_price2.Text = StringFormat.SeparatorOfFigures(_sales_price2_result.ToString());

                    //Detail_complimentary_general/be_sales_show
                    lbl_discount_percent.Text = _product.Sales_discount_percent_format;
                    lbl_count_complimentary.IsVisible = false;
                    img_count_complimentary.IsVisible = false;
                    frame_complimentary_other_product.IsVisible = true;

                    //be_sales_show_complimentary_other_product
                    lbl_complimentary_other_product.Text = "+" +
                                                           _count_complimentary + " عدد " +
                                                           row_complimentary.Name_product_compelet_complimentary;

                    await frame_complimentary_other_product.TranslateTo(-15, 0, 50);
                    await frame_complimentary_other_product.TranslateTo(15, 0, 50);
                    await frame_complimentary_other_product.TranslateTo(-9, 0, 50);
                    await frame_complimentary_other_product.TranslateTo(9, 0, 50);
                    await frame_complimentary_other_product.TranslateTo(-5, 0, 50);
                    await frame_complimentary_other_product.TranslateTo(5, 0, 50);
                    await frame_complimentary_other_product.TranslateTo(-2, 0, 50);
                    await frame_complimentary_other_product.TranslateTo(2, 0, 50);
                    frame_complimentary_other_product.TranslationX = 0;
                    break;
            }
        }
        /*---------------------------------------------------*/

        /*--------------------------Register---------------*/
        private async void RegisterAsync()//ثبت فاکتور جدید فروش برای مشتری
        {
            // A zero amount is rejected with a warning before any loading dialog or network call.
            if (_sales_amount == 0)
            {
                await PopupNavigation.Instance.PushAsync(
                    new PageAlert("لطفا تعداد محصول درخواستی را وارد کنید", TypeAlert.Warning));
                return;
            }

            // The dialog is dismissed explicitly on each path below before navigating or showing
            // another popup. The using declaration also disposes it when the method ends.
            using var loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Register);

            try
            {
                //-----Prepare
                var uri =
                    new Uri(string.Format(StaticVariable.AddressApi + "SalesFactorDetailAdd"));
                // Only basket rows with a positive Sales_factor_amount are sent as child rows,
                // each carrying its basket key and amount.
                var JArray_product_basket = new JArray();
                foreach (var row_product_basket_list in _product.List_product_basket.Where(p =>
                    p.Sales_factor_amount > 0))
                {
                    JArray_product_basket.Add(new JObject
                    {
                        {"pk_product_basket", row_product_basket_list.Pk_product_basket},
                        {"sales_amount", row_product_basket_list.Sales_factor_amount}
                    });
                }

                /*Count_complimentary=0*/
                int pk_product_complimentary = 0;
                int pk_product_basket_complimentary = 0;
                // Types 1 and 2, and the no-tier value -1, are already folded into
                // _sales_price2_result, so no separate reward count is sent for them. Type 3 keeps
                // its cash total in sales_amount_complimentary.
                if (_type_complimentary < 3)
                {
                    _count_complimentary = 0;
                }
                else if (_type_complimentary == 4)
                {
                    /*Have_choice*/
                    pk_product_complimentary = _product.List_product_complimentary[index_complimentary].Pk_product_complimentary;
                    // Only a product reward sends the keys of the tier and of its basket row;
                    // every other type leaves both at 0.
                    pk_product_basket_complimentary = _product.List_product_complimentary[index_complimentary].Pk_product_basket_complimentary;
                }

                // The customer key is read back from the file and sent with the order.
                // sales_price2 carries the tier-adjusted unit price, not the product's listed
                // second price.
                var json = new JObject
                {
                    {"pk_collection", StaticVariable.pk_collection},
                    {"pk_customer", Convert.ToInt32(File.ReadFromFile(VariableFile.Pk_customer))},
                    {"pk_product", _pk_product},
                    {"pk_product_complimentary", pk_product_complimentary},
                    {"pk_product_basket_complimentary", pk_product_basket_complimentary},
                    {"sales_amount", _sales_amount},
                    {"sales_amount_complimentary", _count_complimentary},
                    {"sales_price1", _product.Sales_price1},
                    {"sales_price2", _sales_price2_result},
                    {"list_sales_factor_detail_child", JArray_product_basket}
                };
                var content = new StringContent(JsonConvert.SerializeObject(json), System.Text.Encoding.UTF8,
                    "application/json");


                // The shared client posts the body. Any exception, including one from parsing a
                // response body that is not JSON, lands in the catch block.
                var response = await StaticVariable.client.PostAsync(uri, content);
                var responseContent = response.Content;

                var responseString =
                    await responseContent.ReadAsStringAsync();

                 if (response.StatusCode == System.Net.HttpStatusCode.OK)
                 {
                     var row_json = JObject.Parse(responseString);
                     // The server returns a customer key, which overwrites the stored one so later
                     // orders send it.
                     File.WriteToFile(VariableFile.Pk_customer, row_json.Value<int>("pk_customer").ToString());

                     await loadingDialog.DismissAsync();
                     // _sum_price_old is the total this product already counted, so only the
                     // difference is added. For example, an old total of 0 with 3 units at 800
                     // adds 2400 and counts a new factor. Replacing an old 2400 with 4 units at
                     // 800 adds 800 and leaves the count unchanged.
                     StaticVariable.Information.Sum_sales_factor +=
                         _sales_price2_result * _sales_amount - _sum_price_old;
                     if (_sum_price_old==0)
                     {
                         StaticVariable.Information.Count_sales_factor += 1;    
                     }
                     // The page closes only on success; on a non-OK answer or an exception it
                     // stays open with the entered amounts.
                     await Navigation.PopAsync();
                 }
                 else
                 {
                     await loadingDialog.DismissAsync();

                     // A non-OK response is parsed as JSON and its Message field is shown as a
                     // warning.
                     var obj = JObject.Parse(responseString);
                     await  PopupNavigation.Instance.PushAsync(
                         new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));
                 }
            }
            catch (Exception e)
            {
                await loadingDialog.DismissAsync();
                
                var pageAlertNoConnection = new PageAlertNoConnection();
                pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                // When the shared error handler returns true, _type_connect is set to Send,
                // recording that the failed action was sending this order.
                if (await Function.Popup.Message_try_catchAsync(e))
                {
                    _type_connect = TypeConnect.Send;
                }
            }
        }
        /*---------------------------------------------------*/
    }
}

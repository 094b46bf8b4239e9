/*
 * Drives the app's address, checkout and order-history flows through its pages, checking both what
 * the screens show and what lands in the shared Store, which is always locked before its lists are
 * read. Each test signs in and reaches a page from a menu row or the basket tab. It then fills
 * fields, taps buttons and answers dialogs in the order a user would, and takes the page that
 * follows. Checkout posts one 80,000 basket line and brings up the order page with the first
 * address chosen. ChooseDay and ShowAgain are shared by the cash and online payment tests.
 */
using DrariVia.Api;
using DrariVia.Function;
using DrariVia.Models;
using DrariVia.Pages.Customer;
using DrariVia.Pages.Order;
using DrariVia.Pages.Popup;
using DrariVia.Pages.SalesFactor;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace DrariVia.Tests
{
    public class OrderTests : AppHarness
    {
        [Fact]
        public void Addresses_are_listed_added_with_state_and_city_but_not_without_an_address_edited_and_deleted_after_asking()
        {
            LogIn();
            // The customer starts with one saved address, key 1, and its transferee is the name
            // the new-address form is expected to prefill below.
            var list_page = OpenFromMenu<ListAddressCustomerPage>("grid_my_address");
            var list = Find<ListView>(list_page, "list_address");
            Assert.Equal("علی رضایی", Rows<CustomerAddress>(list, 1)[0].Transferee);

            Click(Find<ImageButton>(list_page, "btn_add"));
            var page = Current<AddressCustomerPage>();
            Assert.Equal("علی رضایی", Run(() => page.FindByName<XF.Material.Forms.UI.MaterialTextField>("txt_transferee").Text));
            Tap(Find<Grid>(page, "grid_state"));
            Choose("اصفهان");
            // The label is waited for rather than asserted, since it changes only once the chosen
            // row has been handled.
            Until(() => page.FindByName<Label>("lbl_name_state").Text == "اصفهان", "the state");
            Tap(Find<Grid>(page, "grid_city"));
            Choose("کاشان");
            Until(() => page.FindByName<Label>("lbl_name_city").Text == "کاشان", "the city");
            // State and city are set but the address text is empty, so saving must be refused with
            // an error and nothing may reach the Store.
            Click(Find<Button>(page, "btn_add"));
            Assert.Equal("آدرس پستی خود را وارد کنید", Run(() => page.FindByName<Label>("lbl_error_address").Text));
            lock (Store) Assert.Single(Store.addresses);

            Run(() => page.FindByName<Editor>("txt_address").Text = "خیابان امیرکبیر، پلاک 5");
            // Saved while the server is down, the address is sent again when the no-connection alert closes.
            StopApi();
            Click(Find<Button>(page, "btn_add"));
            // The alert is taken before the server starts again, so the first save has already
            // failed when the alert's button resends it.
            var alert = Popup<PageAlertNoConnection>();
            StartApi();
            Click(Find<Button>(alert, "btn_connect_to_server"));
            Current<ListAddressCustomerPage>();
            // The resent address gets key 2, after address 1, and shows as the second row of the
            // list.
            Assert.Equal(2, Rows<CustomerAddress>(list, 2)[1].Pkey);
            lock (Store)
            {
                var added = Store.addresses.Single(a => a.pkey == 2);
                // The stored row carries customer 1, the city-state key 6 for the chosen state and
                // city, the typed text and the signed-in user's Mobile.
                Assert.Equal((1, 6, "خیابان امیرکبیر، پلاک 5", Mobile), (added.pk_customer, added.pk_city_state, added.address, added.mobile));
            }

            // Row 1 is the new address; its edit and delete buttons are told apart only by their
            // icon files.
            Click(CellButton<ImageButton>(list, 1, b => ((FileImageSource)b.Source).File == "edit_icon.png"));
            page = Current<AddressCustomerPage>();
            Assert.Equal("بروزرسانی آدرس", Run(() => page.Title));
            // The edit page opens with the stored state and city already shown, so only the text
            // is changed here.
            Assert.Equal(("اصفهان", "کاشان"), Run(() => (page.FindByName<Label>("lbl_name_state").Text, page.FindByName<Label>("lbl_name_city").Text)));
            Run(() => page.FindByName<Editor>("txt_address").Text = "خیابان امیرکبیر، پلاک 7");
            Click(Find<Button>(page, "btn_add"));
            Current<ListAddressCustomerPage>();
            Assert.Equal("خیابان امیرکبیر، پلاک 7", Rows<CustomerAddress>(list, 2)[1].Address);
            // Editing keeps key 2 and its city-state key 6 and replaces only the address text.
            lock (Store) Assert.Equal(("خیابان امیرکبیر، پلاک 7", 6), Store.addresses.Where(a => a.pkey == 2).Select(a => (a.address, a.pk_city_state)).Single());

            Click(CellButton<ImageButton>(list, 1, b => ((FileImageSource)b.Source).File == "trash_icon.png"));
            // Declining the confirmation must leave both addresses in the Store.
            Answer(false);
            lock (Store) Assert.Equal(2, Store.addresses.Count);
            Click(CellButton<ImageButton>(list, 1, b => ((FileImageSource)b.Source).File == "trash_icon.png"));
            // Answer gives the dialog's question, so the confirmation's wording is checked as it
            // is accepted.
            Assert.Equal("آیا از حذف آدرس اطمینان دارید", Answer(true));
            Assert.Equal(1, Rows<CustomerAddress>(list, 1)[0].Pkey);
            // Only address 1 remains, both in the list and in the Store.
            lock (Store) Assert.Equal(new[] { 1 }, Store.addresses.Select(a => a.pkey));
        }

        [Fact]
        public void Cash_order_needs_a_delivery_slot_then_completes_clears_the_basket_and_reopens_the_main_page()
        {
            // Checkout leaves the order page with one 80,000 line and the first address selected.
            var page = Checkout();
            Tap(Find<XF.Material.Forms.UI.MaterialRadioButton>(page, "radioBtn_payment_in_cash"));
            // Internet payment starts selected; choosing cash must unselect it.
            Assert.False(Run(() => page.FindByName<XF.Material.Forms.UI.MaterialRadioButton>("radioBtn_payment_internet").IsSelected));
            string date = ChooseDay(page);
            Click(Find<Button>(page, "btn_register"));
            // A day without a delivery time is refused with this error, and the Store still holds
            // only its two earlier orders.
            Assert.Equal("ساعت تحویل را انتخاب کنید", Run(() => page.FindByName<Label>("lbl_error_time_order").Text));
            lock (Store) Assert.Equal(2, Store.orders.Count);

            Tap(Find<Grid>(page, "grid_time_order"));
            Choose("9 تا 12");
            Until(() => page.FindByName<Label>("lbl_time_order").Text == "9 تا 12", "the time");
            Click(Find<Button>(page, "btn_register"));
            // A completed cash order returns to the main page with the basket badge at 0, both
            // totals cleared and customer 1's basket empty.
            var tab = Home();
            Assert.Equal("0", Run(() => tab.count_order));
            Assert.Equal((0d, 0d), Run(() => (StaticVariable.Information.Count_sales_factor, StaticVariable.Information.Sum_sales_factor)));
            Assert.Empty(Store.Basket(1));
            lock (Store)
            {
                var order = Store.orders.Last();
                // The new order is key 3, after the two earlier ones; payment_type 1 is cash, and
                // the date is the one ChooseDay picked.
                Assert.Equal((3, 1, 1, date, "9 تا 12", 80000d), (order.pkey, order.pk_customer, order.payment_type, order.date_delivery, order.time_schedule, order.sum_price));
            }
        }

        [Fact]
        public void Online_order_is_registered_and_checked_when_the_page_shows_again_reopening_the_main_page_once_paid()
        {
            var page = Checkout();
            // Internet payment is the default, so no radio button is tapped here.
            Assert.True(Run(() => page.FindByName<XF.Material.Forms.UI.MaterialRadioButton>("radioBtn_payment_internet").IsSelected));
            ChooseDay(page);
            Tap(Find<Grid>(page, "grid_time_order"));
            Choose("16 تا 20");
            Until(() => page.FindByName<Label>("lbl_time_order").Text == "16 تا 20", "the time");
            Click(Find<Button>(page, "btn_register"));
            // Browser.OpenAsync has no platform under the host stand-in: the page shows its error as a warning.
            Answer(false);
            Order order;
            lock (Store)
                order = Store.orders.Last();
            // The online order is stored before payment as key 3 with payment_type 0 and unpaid,
            // and the basket is already emptied.
            Assert.Equal((3, 0, false), (order.pkey, order.payment_type, order.is_paid));
            Assert.Empty(Store.Basket(1));

            // Back from the payment page unpaid, the page stays.
            ShowAgain(page);
            Idle();
            // While the order is unpaid, appearing again keeps this page on top and the order
            // count still reads 1.
            Assert.Same(page, Run(() => Top));
            Assert.Equal(1d, Run(() => StaticVariable.Information.Count_sales_factor));

            // Once the Store marks the order paid, the next appearing sends the app back to the
            // main page with the badge and sum at zero.
            Store.MarkPaid(order.pkey);
            ShowAgain(page);
            var tab = Home();
            Assert.Equal("0", Run(() => tab.count_order));
            Assert.Equal(0d, Run(() => StaticVariable.Information.Sum_sales_factor));
        }

        [Fact]
        public void My_orders_group_by_collection_then_list_the_orders_then_an_orders_lines()
        {
            LogIn();
            var groups_page = OpenFromMenu<ListSalesFactorCollectionPage>("grid_my_list_order");
            var groups = Find<ListView>(groups_page, "list_sales_factor");
            var group = Rows<SalesFactorCollection>(groups, 1)[0];
            // One collection groups both orders: one counted as ordered, one as delivered, two
            // orders in its list.
            Assert.Equal(("فروشگاه درری ویا", 1, 1, 2), (group.Name_collection, group.Count_sales_factor_order, group.Count_sales_factor_order_delivery, group.List_sales_factor.Count));

            Run(() => groups.SelectedItem = group);
            var orders_page = Current<ListSalesFactorPage>();
            Assert.EndsWith(" در فروشگاه درری ویا", Run(() => orders_page.Title));
            var orders = Find<ListView>(orders_page, "list_sales_factor");
            var rows = Rows<Models.SalesFactor>(orders, 2);
            // Orders are listed by number, highest first: 1002, then 1001.
            Assert.Equal(new[] { 1002, 1001 }, rows.Select(o => o.Sales_factor_number));

            Run(() => orders.SelectedItem = rows[0]);
            var detail_page = Current<ListSalesFactorDetailPage>();
            Assert.EndsWith(" 1002", Run(() => detail_page.Title));
            var lines = Rows<SalesFactorDetail>(Find<ListView>(detail_page, "list_sales_factor_Detail"), 2);
            Assert.Equal(("برنج ایرانی", 5d, 1200000d, false), (lines[0].Name_product, lines[0].Sales_amount, lines[0].Sum_price, lines[0].Is_complimentary));
            // The first line has a single child line carrying the same amount 5; the second line
            // is a complimentary one.
            Assert.Equal(5d, lines[0].List_sales_factor_detail_child.Single().Sales_amount_child);
            Assert.Equal(("کره 50 گرمی", true), (lines[1].Name_product, lines[1].Is_complimentary));
        }

        /// <summary>Opens a menu row (signed in) and gives the page it pushes.</summary>
        internal static T OpenFromMenu<T>(string row) where T : Page
        {
            var menu = Menu;
            Run(() => menu.IsPresented = true);
            Tap(Find<Grid>(menu, row));
            return Current<T>();
        }

        /// <summary>A button of a row, in the cell the list builds for it.</summary>
        private static T CellButton<T>(ListView list, int row, Func<T, bool> which) where T : View =>
            Run(() => Descendants(((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[row]).View).OfType<T>().Single(which));

        /// <summary>Signed in with one basket line (posted as ProductPage does), checks out from the basket tab and selects the address.</summary>
        private CompleteSalesFactorPage Checkout()
        {
            // Product 102, amount 1, both prices 80,000, which gives the 80,000 total the order
            // page shows below; it is posted before LogIn so the basket holds it when the app
            // signs in.
            AddLine("{\"pk_collection\":1,\"pk_customer\":1,\"pk_product\":102,\"sales_amount\":1,\"sales_price1\":80000,\"sales_price2\":80000}");
            LogIn();
            var tab = Home();
            // Tab 0 is the basket; its view is the switcher's first child, a Grid holding one list
            // and one checkout button.
            Tap(Run(() => tab.FindByName<Sharpnado.Tabs.TabHostView>("tabHostView").Tabs[0]));
            var basket = Run(() => (Grid)((ContentView)tab.FindByName<Sharpnado.Tabs.ViewSwitcher>("Switcher").Children[0]).Content);
            // The single basket row is waited for before checkout is pressed.
            Rows<SalesFactorDetail>(Run(() => basket.Children.OfType<ListView>().Single()), 1);
            Click(Run(() => basket.Children.OfType<Button>().Single()));
            var addresses = Current<ListAddressCustomerPage>();
            Rows<CustomerAddress>(Find<ListView>(addresses, "list_address"), 1);
            // The select button of address row 0 carries that address into the order page.
            Click(CellButton<Button>(Find<ListView>(addresses, "list_address"), 0, b => b.Text == "انتخاب"));
            var page = Current<CompleteSalesFactorPage>();
            Assert.Equal("جمع قابل پرداخت 80,000 ریال", Run(() => page.FindByName<Label>("lbl_sum_sales_factor").Text));
            return page;
        }

        /// <summary>Picks the first delivery day and gives its date.</summary>
        private static string ChooseDay(CompleteSalesFactorPage page)
        {
            // The first offered day is tomorrow, written in the Store's Persian date form; each
            // day label in the dialog ends with a space and that date.
            string date = Store.Persian(DateTime.Today.AddDays(1));
            Tap(Find<Grid>(page, "grid_date_order"));
            // The selection dialog must be the top popup before its labels are read.
            Until(() => Popups.LastOrDefault()?.GetType().Name == "MaterialSelectDialog", "the days");
            Choose(Run(() => Descendants(Popups.Last()).OfType<Label>().First(l => l.Text.EndsWith(" " + date)).Text));
            Until(() => page.FindByName<Label>("lbl_date_order").Text.EndsWith(date), "the day");
            return date;
        }

        /// <summary>The page shows again, as when the phone comes back from the browser.</summary>
        private static void ShowAgain(Page page) => Run(() =>
        {
            ((IPageController)page).SendDisappearing();
            ((IPageController)page).SendAppearing();
        });
    }
}

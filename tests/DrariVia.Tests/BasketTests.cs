/*
 * Drives the basket from both of its entry points, the basket tab of the main tab page and the
 * standalone ListOrderProductPage, through the real pages and the in-process Store. Each test adds
 * lines either through ProductPage's register button or directly with AddLine. It then checks the
 * list rows, the sum label, the tab's count_order and StaticVariable.Information against each
 * other. The helpers find the tab's list, sum and checkout controls, and reach a row's edit or
 * trash button through its templated cell. They also pop a page while waiting for the basket to
 * reload, since the list only refreshes when the tabs show again.
 */
using DrariVia.Function;
using DrariVia.Models;
using DrariVia.Pages;
using DrariVia.Pages.Customer;
using DrariVia.Pages.Order;
using DrariVia.Pages.Product;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xunit;

namespace DrariVia.Tests
{
    public class BasketTests : AppHarness
    {
        [Fact]
        public void Basket_tab_lists_the_lines_opens_one_to_edit_sends_a_guest_to_log_in_and_deletes_after_asking()
        {
            // These controls are captured once and stay the same instances for the whole test. On
            // reload only the list's ItemsSource is replaced, which Back relies on.
            var tab = Home();
            var (list, sum, checkout) = BasketTab(tab);
            Tap(Run(() => tab.FindByName<Sharpnado.Tabs.TabHostView>("tabHostView").Tabs[0]));
            Until(() => tab.Title == "سبد خرید" && list.ItemsSource != null, "the basket tab");
            // An empty basket does not check out.
            Click(checkout);
            // With no lines, the checkout button leaves the tab on top instead of opening any
            // page.
            Assert.Same(tab, Run(() => Top));

            var product = Open(102);
            Click(Find<ImageButton>(product, "btn_add_count"));
            Click(Find<ImageButton>(product, "btn_add_count"));
            Click(Find<Button>(product, "btn_register"));
            // Two presses give an amount of 2 (the product page later shows "2"), yet the basket
            // holds a single line for product 102.
            Assert.Equal(new[] { 102 }, Rows<SalesFactorDetail>(list, 1).Select(r => r.Pk_product));
            Assert.Equal("160,000", Run(() => sum.Text));
            // The sum is 160,000 for the two units, while Count_sales_factor counts lines, not
            // units, so it is 1.
            Assert.Equal(1, Run(() => StaticVariable.Information.Count_sales_factor));
            // The line's cell captions its total as a total.
            var texts = Run(() => Descendants(((ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[0]).View).OfType<Label>().Select(l => l.Text).ToList());
            // The line's total is captioned by the label just before it in the cell.
            Assert.Equal("جمع قابل پرداخت: ", texts[texts.IndexOf("160,000") - 1]);

            Click(RowButton(list, 102, "edit_icon.png"));
            product = Current<ProductPage>();
            var count = Find<Label>(product, "lbl_count");
            Until(() => count.Text == "2", "the line's amount");
            // Back waits for a new ItemsSource, so closing the edit page must make the tab reload
            // the basket.
            Back(product, tab, list);

            Click(checkout);
            // As a guest, checkout opens the login page rather than anything further.
            Back(Current<LogInPage>(), tab, list);

            Click(RowButton(list, 102, "trash_icon.png"));
            // Declining the confirmation leaves the line in the Store.
            Answer(false);
            Assert.Single(Store.Basket(Customer()));
            Click(RowButton(list, 102, "trash_icon.png"));
            // Answer gives back the dialog's text, which names the product being deleted.
            Assert.Contains("پنیر سفید 400 گرمی", Answer(true));
            Rows<SalesFactorDetail>(list, 0);
            Assert.Empty(Store.Basket(Customer()));
            Assert.Equal("0", Run(() => sum.Text));
            // Deleting the only line resets both the sum label and the tab's line count to "0".
            Assert.Equal("0", Run(() => tab.count_order));
        }

        [Fact]
        public void Basket_page_shows_count_and_sum_opens_a_line_to_edit_sends_a_customer_to_addresses_and_deletes()
        {
            // Signed in as customer 1, so the line is added for key 1 and checkout goes on to the
            // addresses.
            LogIn();
            AddLine("{\"pk_collection\":1,\"pk_customer\":1,\"pk_product\":101,\"sales_amount\":3,\"sales_price1\":30000,\"sales_price2\":27000}");
            Run(() => Top.Navigation.PushAsync(new ListOrderProductPage()));
            var page = Current<ListOrderProductPage>();
            var list = Find<ListView>(page, "list_sales_factor_Detail");
            Assert.Equal(new[] { 101 }, Rows<SalesFactorDetail>(list, 1).Select(r => r.Pk_product));
            Assert.Equal("1", Run(() => page.FindByName<Label>("lbl_count_order_product").Text));
            // 81,000 is 3 units at the sales_price2 of 27,000; the sales_price1 of 30,000 is not
            // what this sum uses.
            Assert.Equal("81,000", Run(() => page.FindByName<Label>("lbl_sum_order_product").Text));

            Click(RowButton(list, 101, "edit_icon.png"));
            var product = Current<ProductPage>();
            var count = Find<Label>(product, "lbl_count");
            Until(() => count.Text == "3", "the line's amount");
            Run(() => product.Navigation.PopAsync());
            Current<ListOrderProductPage>();

            Click(Find<Button>(page, "btn_complete_the_order"));
            var addresses = Current<ListAddressCustomerPage>();
            Run(() => addresses.Navigation.PopAsync());
            Current<ListOrderProductPage>();

            Click(RowButton(list, 101, "trash_icon.png"));
            Answer(true);
            Rows<SalesFactorDetail>(list, 0);
            // Store.Basket(1) reads customer 1's lines from the Store itself, not from the page.
            Assert.Empty(Store.Basket(1));
            Assert.Equal("0", Run(() => page.FindByName<Label>("lbl_count_order_product").Text));
            Assert.Equal("0", Run(() => page.FindByName<Label>("lbl_sum_order_product").Text));
        }

        [Fact]
        public void Basket_totals_follow_an_add_an_edit_that_keeps_the_count_and_a_delete_that_takes_its_gift_line()
        {
            var tab = Home();
            // The tab views are listed once so the test can switch tabs later without looking them
            // up again.
            var tabs = Run(() => tab.FindByName<Sharpnado.Tabs.TabHostView>("tabHostView").Tabs.ToList());
            var (list, sum, _) = BasketTab(tab);
            var product = Open(101);
            Click(Find<ImageButton>(product, "btn_add_count"));
            Click(Find<ImageButton>(product, "btn_add_count"));
            Click(Find<Button>(product, "btn_register"));
            Home();
            // Two units of product 101 at 27,000 each give one line worth 54,000.
            Assert.Equal((1, 54000), Totals());
            Assert.Equal("1", Run(() => tab.count_order));

            // Edited from the basket, the line takes the new amount (5, at the first tier's price) and the count stays.
            Tap(tabs[0]);
            Rows<SalesFactorDetail>(list, 1);
            Click(RowButton(list, 101, "edit_icon.png"));
            product = Current<ProductPage>();
            var count = Find<Label>(product, "lbl_count");
            // The edit page starts at the line's amount of 2; three more presses make it 5.
            Until(() => count.Text == "2", "the line's amount");
            for (int i = 0; i < 3; i++)
                Click(Find<ImageButton>(product, "btn_add_count"));
            Click(Find<Button>(product, "btn_register"));
            Until(() => Top == tab && ((IEnumerable)list.ItemsSource).Cast<SalesFactorDetail>().Single().Sales_amount == 5, "the edited line");
            // 5 units now total 130,000, that is 26,000 each, below the 27,000 paid for two, while
            // the line count stays 1.
            Assert.Equal((1, 130000), Totals());
            Assert.Equal("1", Run(() => tab.count_order));
            Assert.Equal("130,000", Run(() => sum.Text));

            // 4 of product 104 bring a free 105 on a line of its own.
            AddLine("{\"pk_collection\":1,\"pk_customer\":" + Customer() + ",\"pk_product\":104,\"pk_product_complimentary\":105,\"sales_amount\":4," +
                "\"sales_amount_complimentary\":1,\"sales_price1\":250000,\"sales_price2\":240000,\"list_sales_factor_detail_child\":[{\"pk_product_basket\":201,\"sales_amount\":4}]}");
            // Switching tabs reloads the basket; once more if an earlier reload answered last.
            Until(() =>
            {
                // The three rows are product 101, the 104 line and its free 105 line.
                if (((IEnumerable)list.ItemsSource).Cast<SalesFactorDetail>().Count() == 3)
                    return true;
                tabs[1].GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(tabs[1]);
                tabs[0].GestureRecognizers.OfType<TapGestureRecognizer>().Single().SendTapped(tabs[0]);
                return false;
            }, "3 basket lines");
            Assert.Equal(new[] { 101, 104, 105 }, Rows<SalesFactorDetail>(list, 3).Select(r => r.Pk_product));
            // 1,090,000 is 130,000 plus 4 × 240,000 for product 104, so the free 105 line adds
            // nothing to the sum but still counts as a line.
            Assert.Equal((3, 1090000), Totals());
            Assert.Equal("3", Run(() => tab.count_order));
            Assert.Equal("1,090,000", Run(() => sum.Text));

            // Deleting the 104 line also removes its complimentary 105 line, leaving the totals as
            // they were before the AddLine.
            Click(RowButton(list, 104, "trash_icon.png"));
            Answer(true);
            Assert.Equal(new[] { 101 }, Rows<SalesFactorDetail>(list, 1).Select(r => r.Pk_product));
            Assert.Equal((1, 130000), Totals());
            Assert.Equal("1", Run(() => tab.count_order));
            Assert.Equal("130,000", Run(() => sum.Text));
            // The Store also keeps only product 101, so the gift line is gone from the server side
            // too.
            Assert.Equal(new[] { 101 }, Store.Basket(Customer()).Select(l => l.pk_product));
        }

        /// <summary>The basket tab's list, sum label and checkout button.</summary>
        private static (ListView list, Label sum, Button checkout) BasketTab(MainPageTab tab) => Run(() =>
        {
            // The basket view is the first child of the switcher, a Grid holding the list, the
            // checkout button and the labels.
            var view = (Grid)((ContentView)tab.FindByName<Sharpnado.Tabs.ViewSwitcher>("Switcher").Children[0]).Content;
            var labels = Descendants(view).OfType<Label>().ToList();
            // The sum is the label that follows the total caption in the view's label order.
            return (view.Children.OfType<ListView>().Single(), labels[labels.FindIndex(l => l.Text == "مبلغ کل: ") + 1], view.Children.OfType<Button>().Single());
        });

        /// <summary>Goes back from the page to the tabs, and waits for the basket tab to reload as they show again.</summary>
        private static void Back(Page page, MainPageTab tab, ListView list)
        {
            // This is the source shown before the pop. A reload assigns a new source, so a
            // different reference marks the reload as done.
            var shown = Run(() => list.ItemsSource);
            Run(() => page.Navigation.PopAsync());
            Until(() => Top == tab && list.ItemsSource != shown, "the basket to reload");
        }

        /// <summary>Opens the product as the app does, pushing its page onto the shown navigation stack.</summary>
        private static ProductPage Open(int pk)
        {
            Run(() => Top.Navigation.PushAsync(new ProductPage(pk)));
            var page = Current<ProductPage>();
            var name = Find<Label>(page, "lbl_name_product");
            Until(() => !string.IsNullOrEmpty(name.Text), "the product to load");
            return page;
        }

        /// <summary>A button of the product's line, in the cell the list builds for it.</summary>
        private static ImageButton RowButton(ListView list, int pk_product, string icon) => Run(() =>
        {
            var rows = ((IEnumerable)list.ItemsSource).Cast<SalesFactorDetail>().ToList();
            // The templated cell at a row's index in ItemsSource belongs to that row, so the
            // product must be listed for the lookup to find a cell.
            var cell = (ViewCell)((ITemplatedItemsView<Cell>)list).TemplatedItems[rows.FindIndex(r => r.Pk_product == pk_product)];
            // The edit and trash buttons differ only by their image file name, which is matched
            // exactly.
            return Descendants(cell.View).OfType<ImageButton>().Single(b => ((FileImageSource)b.Source).File == icon);
        });

        /// <summary>
        /// These are the line count and the sum as the app keeps them, compared with tuples such as
        /// (1, 54000).
        /// </summary>
        private static (double count, double sum) Totals() =>
            Run(() => (StaticVariable.Information.Count_sales_factor, StaticVariable.Information.Sum_sales_factor));

        /// <summary>
        /// This is the current customer key as the app stored it. int.Parse needs the stored text
        /// to be a number; a missing key reads as "0".
        /// </summary>
        private static int Customer() => Run(() => int.Parse(Function.File.ReadFromFile(Enum.VariableFile.Pk_customer)));

    }
}

/*
 * Drives ProductPage through its quantity buttons and basket rows, checking the prices and rewards
 * it shows and the basket lines it posts to the Store. A page is opened either from the home tab's
 * special-product strip or pushed directly. Loaded then waits for the product name before any
 * button is pressed. BasketButtons builds a fresh cell from the page's own template for a basket
 * row, so its buttons act on that row's item. Lines reads the Store's paid lines of a product
 * under lock.
 */
using DrariVia.Api;
using DrariVia.Function;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace DrariVia.Tests
{
    public class ProductTests : AppHarness
    {
        [Fact]
        public void Product_page_refuses_a_zero_amount_then_adds_and_updates_the_basket_line_and_totals()
        {
            var page = OpenFromHome(104);
            Assert.Equal("برنج ایرانی", Text(page, "lbl_name_product"));
            // Before any tier is reached, the offer still to be reached is listed.
            Assert.Equal(new[] { "خرید 4 کیلو به بالا: یک کره 50 گرمی هدیه" }, Run(() => page.FindByName<StackLayout>("stack_complimentary").Children.OfType<Label>().Select(l => l.Text).ToList()));
            // With no units chosen, registering is refused with a warning and no line is posted.
            Click(Find<Button>(page, "btn_register"));
            Assert.Equal("لطفا تعداد محصول درخواستی را وارد کنید", Answer(false));
            Assert.Empty(Lines(104));

            // Two units of basket 201 and one of 202 make 3; at 240,000 each that is 720,000.
            Click(BasketButtons(page, 201).plus);
            Click(BasketButtons(page, 201).plus);
            Click(BasketButtons(page, 202).plus);
            Assert.Equal("3", Text(page, "lbl_count"));
            Assert.Equal("720,000", Text(page, "lbl_sum_price"));
            Click(Find<Button>(page, "btn_register"));
            var tab = Home();
            Assert.Equal("1", Run(() => tab.count_order));
            // The one new line sets the badge to 1 and the sum to 720,000, and its children record
            // each basket's amount.
            Assert.Equal(720000, Run(() => StaticVariable.Information.Sum_sales_factor));
            var line = Lines(104).Single();
            Assert.Equal(3, line.sales_amount);
            Assert.Equal(new[] { (201, 2.0), (202, 1.0) }, line.list_sales_factor_detail_child.Select(k => (k.pk_product_basket, k.sales_amount_child)));

            // Opened again, the page starts from the line and leaves it out of the order's totals; its edit replaces the line.
            page = OpenFromHome(104);
            Assert.Equal("3", Text(page, "lbl_count"));
            Assert.Equal("0", Text(page, "lbl_count_order_product"));
            // One less of basket 201 leaves 2 units and 480,000; the badge stays 1 because the
            // line is replaced, not added.
            Click(BasketButtons(page, 201).minus);
            Click(Find<Button>(page, "btn_register"));
            Home();
            Assert.Equal("1", Run(() => tab.count_order));
            Assert.Equal(480000, Run(() => StaticVariable.Information.Sum_sales_factor));
            line = Lines(104).Single();
            Assert.Equal(2, line.sales_amount);
            Assert.Equal(new[] { (201, 1.0), (202, 1.0) }, line.list_sales_factor_detail_child.Select(k => (k.pk_product_basket, k.sales_amount_child)));
        }

        /// <summary>
        /// Product 101 costs 27,000 below its tiers; at 10 units, 5 percent off gives 27,000 × 0.95
        /// = 25,650, and 20 units still takes the 5 percent once. Product 102's 5,000 cash gift
        /// comes once per full 3 units, so 6 units give 10,000. Product 104 gives one of product
        /// 105 per full 4 units, so 10 units give 2.
        /// </summary>
        [Theory]
        [InlineData(101, 4, "27,000", "10%", null, null, 0)]                   // under the tiers: the product's own price
        [InlineData(101, 5, "26,000", "13%", null, null, 0)]                   // type 1: 1,000 off each
        [InlineData(101, 10, "25,650", "5%", null, null, 0)]                   // type 2: 5 percent off
        [InlineData(101, 20, "25,650", "5%", null, null, 0)]                   // the last tier's 10 reached twice: its 5 percent once
        [InlineData(102, 3, "80,000", "", "5000", null, 0)]                    // type 3: cash
        [InlineData(102, 6, "80,000", "", "10000", null, 0)]                   // past the last tier: once per full 3
        [InlineData(104, 4, "240,000", "4%", null, "+1 عدد کره 50 گرمی", 1)]  // type 4: a free product
        [InlineData(104, 10, "240,000", "4%", null, "+2 عدد کره 50 گرمی", 2)] // the last tier's 4 reached twice
        public void Tiers_set_the_price_and_reward_and_the_order_line_carries_them(int pk, int amount, string price, string percent, string cash, string gift, int gifts)
        {
            var page = Open(pk);
            for (int i = 0; i < amount; i++)
                Click(pk == 104 ? BasketButtons(page, 201).plus : Find<ImageButton>(page, "btn_add_count"));
            Assert.Equal(amount.ToString(), Text(page, "lbl_count"));
            Assert.Equal(price, Text(page, "lbl_sales_price2"));
            // The discount is set after the price label fades in, the cash gift after its badge shakes.
            var lbl_percent = Find<Label>(page, "lbl_discount_percent");
            Until(() => lbl_percent.Text == percent, "the discount " + percent);
            var lbl_cash = Find<Label>(page, "lbl_count_complimentary");
            // With no cash gift the label must be hidden; otherwise it must show the cash amount.
            Until(() => lbl_cash.IsVisible == (cash != null) && (cash == null || lbl_cash.Text == cash), "the cash gift " + cash);
            Assert.Equal(gift != null, Run(() => page.FindByName<Frame>("frame_complimentary_other_product").IsVisible));
            if (gift != null)
                Assert.Equal(gift, Text(page, "lbl_complimentary_other_product"));

            Click(Find<Button>(page, "btn_register"));
            Home();
            var line = Lines(pk).Single();
            Assert.Equal(amount, line.sales_amount);
            // The line's sales_price2 is the shown price without commas, so "25,650" becomes
            // 25650.
            Assert.Equal(double.Parse(price.Replace(",", "")), line.sales_price2);
            Assert.Equal(cash == null ? 0 : double.Parse(cash), line.cash_complimentary);
            lock (Store)
                Assert.Equal(gifts, Store.basket.Where(l => l.is_complimentary && l.pk_product == 105 && l.pk_parent_complimentary == line.pkey).Sum(l => l.sales_amount));
        }

        [Fact]
        public void Quantity_steps_stop_at_max_order_the_amount_never_falls_to_zero_and_a_basket_may()
        {
            var page = Open(101); // max order 20, step 1
            var slide = Find<CarouselView>(page, "Carousel_slide");
            var plus = Find<ImageButton>(page, "btn_add_count");
            var minus = Find<ImageButton>(page, "btn_minus_count");
            Click(plus);
            // Minus at 1 leaves 1: on a product without baskets the amount never drops to zero.
            Click(minus);
            Assert.Equal("1", Text(page, "lbl_count"));
            // 21 presses stop at the max of 20, and 20 × 25,650 (the 5 percent tier) gives
            // 513,000.
            for (int i = 0; i < 21; i++)
                Click(plus);
            Assert.Equal("20", Text(page, "lbl_count"));
            Assert.Equal("513,000", Text(page, "lbl_sum_price"));

            page = Open(104); // baskets 201 and 202, max order 10
            var basket201 = BasketButtons(page, 201);
            // Eleven presses on basket 201 stop at the max of 10, and minus on basket 202, which
            // holds none, leaves the count at 10.
            for (int i = 0; i < 11; i++)
                Click(basket201.plus);
            Click(BasketButtons(page, 202).minus);
            Assert.Equal("10", Text(page, "lbl_count"));
            // With baskets, emptying basket 201 brings the count down to 0.
            for (int i = 0; i < 10; i++)
                Click(basket201.minus);
            Assert.Equal("0", Text(page, "lbl_count"));

            // Left, a product's picture timer (every 15 s) stops: its slide stays where it was.
            Run(() => Top.Navigation.PopToRootAsync());
            int position = Run(() => slide.Position);
            // Sixteen seconds is just past one 15-second tick of the picture timer.
            System.Threading.Thread.Sleep(16000);
            Assert.Equal(position, Run(() => slide.Position));
        }

        /// <summary>Opens the product from the home tab's special products, as a user taps it.</summary>
        static Pages.Product.ProductPage OpenFromHome(int pk)
        {
            var tab = Home();
            Run(() =>
            {
                // The strip is the CollectionView whose items include the product's set key;
                // selecting that item does what a user's tap does.
                var strip = Descendants(tab).OfType<CollectionView>().Single(c => c.ItemsSource is IEnumerable<Models.Page_home_object_detail> items && items.Any(d => d.Pk_set == pk));
                strip.SelectedItem = ((IEnumerable<Models.Page_home_object_detail>)strip.ItemsSource).Single(d => d.Pk_set == pk);
            });
            return Loaded();
        }

        /// <summary>Opens the product as the app does, pushing its page onto the shown navigation stack.</summary>
        static Pages.Product.ProductPage Open(int pk)
        {
            Run(() => Top.Navigation.PushAsync(new Pages.Product.ProductPage(pk)));
            return Loaded();
        }

        /// <summary>
        /// Takes the top ProductPage and waits until its name label is filled, which marks the
        /// product as loaded.
        /// </summary>
        static Pages.Product.ProductPage Loaded()
        {
            var page = Current<Pages.Product.ProductPage>();
            var name = Find<Label>(page, "lbl_name_product");
            Until(() => !string.IsNullOrEmpty(name.Text), "the product to load");
            return page;
        }

        /// <summary>
        /// Reads a named label's text through Run, like every UI read in these tests.
        /// </summary>
        static string Text(Element page, string name) => Run(() => page.FindByName<Label>(name).Text);

        /// <summary>A basket row's plus and minus buttons, built by the page's own item template for that row.</summary>
        static (ImageButton plus, ImageButton minus) BasketButtons(Pages.Product.ProductPage page, int pk_basket) => Run(() =>
        {
            var list = page.FindByName<CollectionView>("CollectionView_product_basket");
            // A new cell bound to that row's Product_basket gives buttons that act on that item.
            // Minus is found by its StyleId, and plus is the other image button.
            var item = (View)list.ItemTemplate.CreateContent();
            item.BindingContext = ((IEnumerable)list.ItemsSource).Cast<Models.Product_basket>().Single(b => b.Pk_product_basket == pk_basket);
            var buttons = Descendants(item).OfType<ImageButton>().ToList();
            return (buttons.Single(b => b.StyleId != "imgBtn_minus_count_basket"), buttons.Single(b => b.StyleId == "imgBtn_minus_count_basket"));
        });

        /// <summary>
        /// Returns only the product's own lines, leaving out complimentary ones, read under the
        /// Store's lock.
        /// </summary>
        List<Line> Lines(int pk)
        {
            lock (Store)
                return Store.basket.Where(l => l.pk_product == pk && !l.is_complimentary).ToList();
        }
    }
}

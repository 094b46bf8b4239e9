/*
 * Walks the catalogue side of the app. It covers the side menu's rows for a guest and for a
 * signed-in customer, and the group tab's drill-down, whose toolbar icon either climbs back or
 * searches. It also covers the product search list with its name filter, stock check and basket
 * footer. Small helpers wrap toolbar activation, list selection and reading the rows a list shows,
 * waiting for the expected number of rows where the list loads them.
 */
using DrariVia.Models;
using DrariVia.Pages;
using DrariVia.Pages.Product;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using XF.Material.Forms.UI;
using Xunit;

namespace DrariVia.Tests
{
    public class MenuAndCatalogueTests : AppHarness
    {
        [Fact]
        public void Side_menu_shows_a_guest_the_login_button_and_a_signed_in_customer_the_name_and_account_rows()
        {
            // These are the rows that only a signed-in customer sees.
            string[] account = { "grid_profile", "grid_my_list_order", "grid_my_address", "grid_change_pass", "grid_log_out" };
            Home();
            var menu = Menu;
            Run(() => menu.IsPresented = true);
            Assert.True(Visible(menu, "btn_register"));
            Assert.False(Visible(menu, "lbl_name_user"));
            Assert.All(account, row => Assert.False(Visible(menu, row)));
            Assert.True(Visible(menu, "grid_sms") && Visible(menu, "grid_abuot_us"));
            Click(Find<Button>(menu, "btn_register"));
            Current<LogInPage>();
            // The login page is popped before signing in.
            Run(() => Nav.PopAsync());

            LogIn();
            menu = Menu;
            Run(() => menu.IsPresented = true);
            Assert.False(Visible(menu, "btn_register"));
            Assert.True(Visible(menu, "lbl_name_user"));
            // The name row shows customer 1's name followed by the family name.
            Assert.Equal("علی رضایی", Run(() => menu.FindByName<Label>("lbl_name_user").Text));
            Assert.All(account, row => Assert.True(Visible(menu, row)));
            Assert.True(Visible(menu, "grid_sms") && Visible(menu, "grid_abuot_us"));
        }

        [Fact]
        public void Group_tab_drills_down_its_icon_climbs_back_then_searches_and_a_leaf_opens_its_products()
        {
            var tab = Home();
            var search = Find<ToolbarItem>(tab, "btn_search");
            Tap(Run(() => tab.FindByName<Sharpnado.Tabs.TabHostView>("tabHostView").Tabs[2]));
            Until(() => tab.Title == "لیست گروه های اصلی", "the root groups");
            var groups = Run(() => (ListView)((ContentView)tab.FindByName<Sharpnado.Tabs.ViewSwitcher>("Switcher").Children[2]).Content);
            Assert.Equal(new[] { "لبنیات", "خواربار" }, Groups(groups).Select(g => g.Name_group));

            Select(groups, Groups(groups)[0]);
            Until(() => tab.Title == "لیست زیرگروه های لبنیات", "the subgroups");
            Assert.Equal(new[] { "شیر", "ماست، پنیر و کره" }, Groups(groups).Select(g => g.Name_group));
            // Inside a group, the search item turns into a back button.
            Assert.Equal("back_icon.png", Icon(search));

            Activate(search);
            // Activated there, it climbs back to the root groups instead of searching.
            Until(() => tab.Title == "لیست گروه های اصلی", "the climb back");
            Assert.Equal(2, Groups(groups).Count);
            Assert.Equal("search_icon.png", Icon(search));
            // Back at the root the icon searches again.
            Activate(search);
            var found = Current<ListProductPage>();
            Assert.Equal("جست جوی محصول", Run(() => found.Title));
            Run(() => found.Navigation.PopAsync());
            Until(() => Top == tab, "the tabs again");

            Select(groups, Groups(groups)[1]);
            Until(() => tab.Title == "لیست زیرگروه های خواربار", "the subgroups");
            // The second root group has a single subgroup, which is a leaf and opens its products.
            Select(groups, Groups(groups).Single());
            var products = Current<ListProductPage>();
            Assert.Equal("برنج و غلات", Run(() => products.Title));
            // Only product 104 belongs to that leaf.
            Assert.Equal(new[] { 104 }, Keys(products, 1));
        }

        [Fact]
        public void Product_search_filters_by_name_opens_only_products_in_stock_and_its_footer_opens_the_basket()
        {
            Activate(Find<ToolbarItem>(Home(), "btn_search"));
            var page = Current<ListProductPage>();
            Assert.Equal(new[] { 101, 102, 103, 104, 105 }, Keys(page, 5));
            var field = Find<MaterialTextField>(page, "txt_name_search");
            Type(field, "گرمی");
            // The filter runs when the field's inner Entry completes, as pressing enter would.
            Run(() => ((IEntryController)Descendants(field).OfType<Entry>().Single()).SendCompleted());
            // Three of the five product names contain the typed word.
            Assert.Equal(new[] { 102, 103, 105 }, Keys(page, 3));

            // Out of stock: the row opens nothing.
            var list = Find<ListView>(page, "listView_product");
            Select(list, Products(page).Single(p => p.Pkey == 103));
            Assert.Same(page, Run(() => Top));
            // The selection is cleared as well.
            Assert.Null(Run(() => list.SelectedItem));

            Select(list, Products(page).Single(p => p.Pkey == 102));
            var product = Current<ProductPage>();
            var name = Find<Label>(product, "lbl_name_product");
            Until(() => name.Text == "پنیر سفید 400 گرمی", "the product to load");
            Run(() => product.Navigation.PopAsync());
            Assert.Same(page, Current<ListProductPage>());

            // The footer is the grandparent of the count label, and tapping it opens the basket
            // page.
            Tap(Run(() => (View)page.FindByName<Label>("lbl_count_order_product").Parent.Parent));
            Current<Pages.Order.ListOrderProductPage>();
        }

        private static bool Visible(Element page, string name) => Run(() => page.FindByName<VisualElement>(name).IsVisible);

        private static void Activate(ToolbarItem item) => Run(() => ((IMenuItemController)item).Activate());

        private static string Icon(ToolbarItem item) => Run(() => ((FileImageSource)item.IconImageSource).File);

        private static void Select(ListView list, object item) => Run(() => list.SelectedItem = item);

        private static List<GroupProduct> Groups(ListView list) => Run(() => ((IEnumerable)list.ItemsSource).Cast<GroupProduct>().ToList());

        /// <summary>The product keys the list shows, once it shows count rows.</summary>
        private static List<int> Keys(ListProductPage page, int count)
        {
            var list = Find<ListView>(page, "listView_product");
            // Waits until ItemsSource is set and holds exactly count rows, so a list that is still
            // loading or not yet filtered keeps the wait going.
            Until(() => list.ItemsSource is IEnumerable rows && rows.Cast<Product_list>().Count() == count, count + " products");
            return Run(() => ((IEnumerable)list.ItemsSource).Cast<Product_list>().Select(p => p.Pkey).ToList());
        }

        private static List<Product_list> Products(ListProductPage page) =>
            Run(() => ((IEnumerable)page.FindByName<ListView>("listView_product").ItemsSource).Cast<Product_list>().ToList());
    }
}

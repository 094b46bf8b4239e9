using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace DrariVia.Tests
{
    public class StartTests : AppHarness
    {
        [Fact]
        public void Start_opens_the_home_tab_with_its_sections_and_the_basket_badge_and_its_product_tiles_open_their_sets()
        {
            var tab = Home();
            var sections = Run(() => Function.StaticVariable.Information.list_page_home_collection.Select(p => p.Type_desing).ToList());
            // The last group grid (type_view 0) takes its section's width as its column divisor.
            Assert.Equal(new[] { 0, 1, 2, 3, 4, 2, 1 }, sections);
            var tile = Tile(tab, "7,1");
            Assert.Equal(180d, Run(() => tile.WidthRequest));
            Assert.Equal("0", Run(() => tab.count_order));

            // A tile whose set has offers opens its products; one with none opens its group in the groups tab.
            Click(Tile(tab, "6,3"));
            var products = Current<Pages.Product.ListProductPage>();
            Assert.Equal("محصولات شیر", Run(() => products.Title));
            Assert.Equal(new[] { 101 }, Rows<Models.Product_list>(Find<ListView>(products, "listView_product"), 1).Select(p => p.Pkey));
            Run(() => products.Navigation.PopAsync());
            Home();
            Click(Tile(tab, "6,1"));
            Until(() => tab.Title == "لیست زیرگروه های لبنیات", "the group in the groups tab");
        }

        private static ImageButton Tile(Element tab, string pk_header_set) =>
            Run(() => Descendants(tab).OfType<ImageButton>().Single(b => (string)b.CommandParameter == pk_header_set));
    }
}

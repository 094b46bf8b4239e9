using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace DrariVia.Tests
{
    public class StartTests : AppHarness
    {
        [Fact]
        public void Start_opens_the_home_tab_with_its_sections_and_the_basket_badge()
        {
            var tab = Home();
            var sections = Run(() => Function.StaticVariable.Information.list_page_home_collection.Select(p => p.Type_desing).ToList());
            Assert.Equal(new[] { 0, 1, 2, 3, 4 }, sections);
            Assert.Equal("0", Run(() => tab.count_order));
        }
    }
}

/*
 * Checks the message list, the about-us page and the rules pages. It also checks the no-connection
 * popup, whose retry repeats the failed request both for a product search and at the app's
 * start-up. StringFormatAndDateTests needs no running app: it calls the number formatting and
 * Persian calendar helpers directly.
 */
using Android;
using DrariVia.Function;
using DrariVia.Pages;
using DrariVia.Pages.Popup;
using DrariVia.Pages.Product;
using DrariVia.Pages.Roll;
using DrariVia.Pages.Sms;
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using Xamarin.Forms;
using Xunit;

namespace DrariVia.Tests
{
    public class InformationTests : AppHarness
    {
        [Fact]
        public void Messages_list_opens_one_that_shows_it_and_marks_it_read()
        {
            LogIn();
            var list_page = OrderTests.OpenFromMenu<ListSmsPage>("grid_sms");
            var list = Find<ListView>(list_page, "list_sms");
            // Three messages are listed, and message 3 starts unread for customer 1.
            var unread = Rows<Models.Sms>(list, 3).Single(m => m.Pkey == 3);
            Assert.False(unread.Is_read);

            Run(() => list.SelectedItem = unread);
            var page = Current<SmsViewPage>();
            Assert.Equal(("تخفیف ویژه", "این هفته شیر پرچرب با 10 درصد تخفیف."), Run(() => (page.FindByName<Label>("lbl_header").Text, page.FindByName<Label>("lbl_body").Text)));
            // Opening the message records customer 1 as a reader in the Store.
            Until(() => { lock (Store) return Store.messages.Single(m => m.pkey == 3).list_pk_customer_read.Contains(1); }, "the message marked read");

            Run(() => page.Navigation.PopAsync());
            Current<ListSmsPage>();
            // After the pop the list is reloaded and shows the message as read.
            Until(() => ((IEnumerable)list.ItemsSource).Cast<Models.Sms>().Single(m => m.Pkey == 3).Is_read, "the list to show it read");
        }

        [Fact]
        public void About_us_hides_the_empty_phone_row_and_opens_the_rules_and_one_rule()
        {
            Home();
            var page = OrderTests.OpenFromMenu<AboutUsPage>("grid_abuot_us");
            Assert.Equal(("021-88001122", true), Run(() => (page.FindByName<Label>("lbl_phone_support").Text, page.FindByName<Label>("lbl_phone_support").IsVisible)));
            // The WhatsApp number is empty, so both its label and its header are hidden.
            Assert.Equal((false, false), Run(() => (page.FindByName<Label>("lbl_whatsUp").IsVisible, page.FindByName<Label>("lbl_header_whatsUp").IsVisible)));
            Assert.Equal("تهران، خیابان ولیعصر، پلاک 120", Run(() => page.FindByName<Label>("lbl_address").Text));

            Click(Find<Button>(page, "btn_roll"));
            var rules_page = Current<ListRollPage>();
            var rules = Find<ListView>(rules_page, "list_roll");
            // The second of the two rules is the one opened.
            var rule = Rows<Models.Roll>(rules, 2)[1];
            Run(() => rules.SelectedItem = rule);
            var rule_page = Current<RollPage>();
            Assert.Equal(("بازگشت کالا", "کالای آسیب دیده هنگام تحویل به مامور ارسال برگردانده شود."),
                Run(() => (rule_page.FindByName<Label>("lbl_header").Text, rule_page.FindByName<Label>("lbl_body").Text)));
        }

        [Fact]
        public void Lost_connection_popup_retry_repeats_the_product_search_once_the_server_is_back()
        {
            var tab = Home();
            StopApi();
            // The server is down before the search item is activated, so the page opens with no
            // rows and the popup appears.
            Run(() => ((IMenuItemController)tab.FindByName<ToolbarItem>("btn_search")).Activate());
            var page = Current<ListProductPage>();
            var alert = Popup<PageAlertNoConnection>();
            var list = Find<ListView>(page, "listView_product");
            Assert.Null(Run(() => list.ItemsSource));

            StartApi();
            Click(Find<Button>(alert, "btn_connect_to_server"));
            Assert.Equal(new[] { 101, 102, 103, 104, 105 }, Rows<Models.Product_list>(list, 5).Select(p => p.Pkey));
            // Once the app settles, no popup is left open after the retry.
            Idle();
            Assert.Empty(Popups);
        }

        [Fact]
        public void Lost_connection_at_start_retry_lays_the_home_tab_out_once_the_server_is_back_and_a_leaf_group_opens_once()
        {
            Home();
            // The app restarts while the server is down, so the alert comes up at start-up.
            AndroidHost.Stop();
            StopApi();
            AndroidHost.Start("DrariVia.Droid");
            var alert = Popup<PageAlertNoConnection>();
            StartApi();
            Click(Find<Button>(alert, "btn_connect_to_server"));
            var tab = Home();
            var switcher = Find<Sharpnado.Tabs.ViewSwitcher>(tab, "Switcher");
            Until(() => switcher.Children.Count == 3 && ((ContentView)switcher.Children[1]).Content is ScrollView home && home.Content is Grid, "the home sections");
            // Once laid out after the retry, the home section is a Grid with 7 rows.
            Assert.Equal(7, Run(() => ((Grid)((ScrollView)((ContentView)switcher.Children[1]).Content).Content).RowDefinitions.Count));

            Tap(Run(() => tab.FindByName<Sharpnado.Tabs.TabHostView>("tabHostView").Tabs[2]));
            Until(() => tab.Title == "لیست گروه های اصلی", "the root groups");
            var groups = Run(() => (ListView)((ContentView)switcher.Children[2]).Content);
            Run(() => groups.SelectedItem = StaticVariable.list_group_product.Single(g => g.Pkey == 1));
            Until(() => tab.Title == "لیست زیرگروه های لبنیات", "the subgroups");
            // Group 3 is a leaf, so selecting it opens exactly one product list page.
            Run(() => groups.SelectedItem = StaticVariable.list_group_product.Single(g => g.Pkey == 3));
            Current<ListProductPage>();
            Assert.Single(Run(() => Top.Navigation.NavigationStack.OfType<ListProductPage>().ToList()));
        }
    }

    public class StringFormatAndDateTests
    {
        [Theory]
        [InlineData("0", "0")]
        [InlineData("999", "999")]
        [InlineData("1000", "1,000")]
        [InlineData("1250000", "1,250,000")]
        [InlineData("-1234567", "-1,234,567")]
        [InlineData("1234.5", "1,234.5")]
        public void SeparatorOfFigures_groups_the_whole_digits_by_three(string number, string shown)
        {
            // Whole digits are grouped by commas from the right. The sign is kept, and the
            // fraction is left ungrouped.
            Assert.Equal(shown, StringFormat.SeparatorOfFigures(number));
        }

        [Fact]
        public void Date_lists_years_months_and_days_of_the_persian_calendar()
        {
            var calendar = new PersianCalendar();
            int year = calendar.GetYear(DateTime.Now);
            var years = Date.ListYear(1390);
            // Years run from 1390 up to the current Persian year inclusive; in 1403 that makes 14
            // entries.
            Assert.Equal(("1390", year.ToString(), year - 1389), (years.First(), years.Last(), years.Count));

            Assert.Equal(12, Date.ListMonth().Count);
            Assert.Equal(("فروردین", "مهر", "اسفند"), (Date.ListMonth()[0], Date.NameMonth(7), Date.NameMonth(12)));

            // Days are two-digit strings: 31 of them for month 1 and 30 for month 7.
            Assert.Equal(Enumerable.Range(1, 31).Select(d => d.ToString("00")), Date.ListDay(1));
            Assert.Equal(30, Date.ListDay(7).Count);
            // The last month has 30 days when the current Persian year is a leap year, and 29
            // otherwise.
            Assert.Equal(calendar.IsLeapYear(year) ? 30 : 29, Date.ListDay(12).Count);

            // Padding only widens a number: 123 has more than 2 digits and is kept whole.
            Assert.Equal(("05", "12", "123"), (Date.FormatNumberLenght(5, 2), Date.FormatNumberLenght(12, 2), Date.FormatNumberLenght(123, 2)));
        }
    }
}

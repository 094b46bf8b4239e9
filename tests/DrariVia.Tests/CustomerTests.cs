/*
 * Covers the account flows reached from the side menu: logging in, signing up with an SMS code,
 * resetting a forgotten password, changing it, editing the profile and logging out. It also covers
 * the File wrapper that keeps the customer and interim-order keys. Each flow types into
 * MaterialTextFields and presses the page's buttons. It then checks the result on screen, through
 * field errors, dialogs and the new main page, and in the Store's customers, read under a lock on
 * Store. Signing in and out end by replacing the navigation stack with a fresh main page, which
 * SignedInMainPage waits for by comparing against the old root.
 */
using DrariVia.Enum;
using DrariVia.Pages;
using DrariVia.Pages.Customer;
using System.Linq;
using Xamarin.Forms;
using Xunit;
using XF.Material.Forms.UI;
using AppFile = DrariVia.Function.File;

namespace DrariVia.Tests
{
    public class CustomerTests : AppHarness
    {
        [Fact]
        public void LogIn_checks_the_fields_stores_the_customer_takes_the_guest_basket_and_reopens_the_main_page()
        {
            Home();
            // The current root menu is kept so the wait after logging in can tell the new main
            // page from it.
            var first = Menu;
            // A guest's line, added as ProductPage adds it: the returned customer key is stored.
            int guest = AddLine("{\"pk_collection\":1,\"pk_customer\":0,\"pk_product\":105,\"sales_amount\":2,\"sales_price1\":20000,\"sales_price2\":20000}");
            Run(() => AppFile.WriteToFile(VariableFile.Pk_customer, guest.ToString()));
            var page = OpenLogIn();
            var mobile = Field(page, "txt_mobile");
            var password = Field(page, "txt_password");
            // Ten digits fail the length check, and each refusal shows up as the field's error
            // text.
            Assert.Equal("شماره همراه را به صورت 11 رقمی وارد کنید", Refused(page, "btn_enter", mobile, "0912123456"));
            // Eleven digits starting with 1 pass the length check but fail the form check, with a
            // different message.
            Assert.Equal("شماره همراه را به صورت صحیح وارد کنید", Refused(page, "btn_enter", mobile, "19121234567"));
            Type(mobile, Mobile);
            Click(Find<Button>(page, "btn_enter"));
            // An empty password is refused on its own field rather than by a dialog.
            Assert.True(Run(() => password.HasError));
            Assert.Equal("رمز عبور را وارد کنید", Run(() => password.ErrorText));

            Type(password, Password);
            Click(Find<Button>(page, "btn_enter"));
            var tab = SignedInMainPage(first);
            // The customer key is kept as the string "1" in Application.Current.Properties.
            Assert.Equal("1", Run(() => Application.Current.Properties["pk_customer"]));
            // Logging in moves the guest's line to customer 1, and the tab counts it as one line.
            Assert.Equal(105, Store.Basket(1).Single().pk_product);
            Assert.Equal("1", Run(() => tab.count_order));
            // A successful login leaves no popup open.
            Assert.Empty(Run(() => Popups.ToList()));
        }

        [Fact]
        public void SignUp_checks_the_profile_sends_a_code_refuses_a_wrong_one_registers_and_opens_the_login_page()
        {
            Home();
            Click(Find<Button>(OpenLogIn(), "btn_register"));
            var profile = Current<ProfilePage>();
            // Only the mobile is checked here; the other fields are filled before the password
            // repeat is checked.
            Assert.Equal("شماره موبایل را به صورت 11 رقمی وارد کنید", Refused(profile, "btn_update", Field(profile, "txt_mobile"), "0935111"));
            Type(Field(profile, "txt_mobile"), "09351112233");
            Type(Field(profile, "txt_password"), "4321");
            Type(Field(profile, "txt_name"), "مریم");
            Type(Field(profile, "txt_family"), "احمدی");
            Assert.Equal("رمز عبور با تکرار رمز عبور یکسان نمی باشد", Refused(profile, "btn_update", Field(profile, "txt_repeat_password"), "4322"));
            Type(Field(profile, "txt_repeat_password"), "4321");
            Click(Find<Button>(profile, "btn_update"));

            var sms = Current<ReceiveSMSConfirmationPage>();
            string code = Store.LastSms("09351112233");
            // Only the first digit changes, so the typed code surely differs from the sent one:
            // "12345" becomes "22345", and "54321" becomes "14321".
            TypeCode(sms, (code[0] == '1' ? "2" : "1") + code.Substring(1));
            Assert.Equal("کد تایید اشتباه است", Answer(false));
            // A wrong code registers nobody; the customer is written only once the right code is
            // typed.
            lock (Store)
                Assert.DoesNotContain(Store.customers, c => c.mobile == "09351112233");
            TypeCode(sms, code);

            Current<LogInPage>();
            // After registering, the login page is the only page left on the stack.
            Until(() => Nav.Navigation.NavigationStack.Count == 1, "the login page alone");
            lock (Store)
                Assert.Single(Store.customers, c => c.mobile == "09351112233" && c.is_register && c.password == "4321" && c.name_customer == "مریم");
        }

        [Fact]
        public void Forgotten_password_is_reset_by_sms_code_without_the_old_one_and_the_new_one_logs_in()
        {
            Home();
            var page = OpenLogIn();
            var mobile = Field(page, "txt_mobile");
            // Seven digits are refused when the reset is asked for, before any code is sent.
            Type(mobile, "0912123");
            Tap(Find<Grid>(page, "grid_change_pass"));
            Assert.Equal("شماره همراه باید 11 رقمی باشد", Run(() => mobile.HasError ? mobile.ErrorText : null));
            Type(mobile, Mobile);
            Tap(Find<Grid>(page, "grid_change_pass"));

            // The code the Store last sent to that mobile opens the password change page.
            TypeCode(Current<ReceiveSMSConfirmationPage>(), Store.LastSms(Mobile));
            var change = Current<ChangePassPage>();
            // Reached by SMS code, the page hides the old-password row, so no old password is
            // needed.
            Assert.False(Find<Grid>(change, "grid_pass_old").IsVisible);
            Type(Field(change, "txt_password_new"), "5678");
            Type(Field(change, "txt_password_repeat"), "5678");
            Click(Find<Button>(change, "btn_chnage_pass"));

            var login = Current<LogInPage>();
            Until(() => Nav.Navigation.NavigationStack.Count == 1, "the login page alone");
            lock (Store)
                Assert.Equal("5678", Store.customers.Single(c => c.pkey == 1).password);
            Type(Field(login, "txt_mobile"), Mobile);
            Type(Field(login, "txt_password"), "5678");
            Click(Find<Button>(login, "btn_enter"));
            // With null, any main page root passes; the login page was the root until now.
            SignedInMainPage(null);
            Assert.Equal("1", Run(() => Application.Current.Properties["pk_customer"]));
        }

        [Fact]
        public void Change_password_from_the_menu_refuses_a_wrong_old_one_then_changes_it_and_opens_the_main_page()
        {
            LogIn();
            var menu = OpenMenu();
            Tap(Find<Grid>(menu, "grid_change_pass"));
            var page = Current<ChangePassPage>();
            Type(Field(page, "txt_password_old"), "9999");
            Type(Field(page, "txt_password_new"), "5678");
            Type(Field(page, "txt_password_repeat"), "5678");
            Click(Find<Button>(page, "btn_chnage_pass"));
            // A wrong old password is refused by a dialog, and the stored password stays as it
            // was.
            Assert.Equal("رمز عبور فعلی اشتباه است", Answer(false));
            lock (Store)
                Assert.Equal(Password, Store.customers.Single(c => c.pkey == 1).password);

            Type(Field(page, "txt_password_old"), Password);
            Click(Find<Button>(page, "btn_chnage_pass"));
            // Success replaces the stack with a new main page, one different from the menu opened
            // before.
            SignedInMainPage(menu);
            lock (Store)
                Assert.Equal("5678", Store.customers.Single(c => c.pkey == 1).password);
        }

        [Fact]
        public void Edit_profile_fills_the_persian_dates_refuses_an_empty_name_updates_and_the_menu_shows_the_new_name()
        {
            LogIn();
            var menu = OpenMenu();
            Tap(Find<Grid>(menu, "grid_profile"));
            var page = Current<ProfilePage>();
            // The stored birth date is shown as the Persian year, the month name and a two-digit
            // day.
            Assert.Equal(new[] { "1370", "مرداد", "09" }, Run(() => new[] { "lbl_year", "lbl_month", "lbl_day" }.Select(n => page.FindByName<Label>(n).Text).ToArray()));
            // The day picker offers the chosen month's days; a month too short for the day resets it.
            var day = Find<Label>(page, "lbl_day");
            Tap(Run(() => (View)day.Parent));
            Choose("31");
            Until(() => day.Text == "31", "the 31st");
            Tap(Run(() => (View)page.FindByName<Label>("lbl_month").Parent));
            Choose("مهر");
            // Moving to the seventh month, which has 30 days, drops day 31 back to 01.
            Until(() => day.Text == "01", "the day to reset");
            var name = Field(page, "txt_name");
            Assert.Equal("علی", Run(() => name.Text));
            // A name made of a single space counts as empty.
            Assert.Equal("نام را وارد کنید", Refused(page, "btn_update", name, " "));

            Type(name, "رضا");
            Click(Find<Button>(page, "btn_update"));
            Until(() => Top is MainPageTab, "the profile page to close");
            lock (Store)
            {
                var customer = Store.customers.Single(c => c.pkey == 1);
                // The birth date is stored as year/month/day with two-digit parts taken from the
                // pickers, and the phone is kept unchanged.
                Assert.Equal(("رضا", "1370/07/01", "88776655"), (customer.name_customer, customer.brithDay, customer.phone));
            }
            OpenMenu();
            // The reopened menu shows the new name before the family name.
            Assert.Equal("رضا رضایی", Find<Label>(menu, "lbl_name_user").Text);
        }

        [Fact]
        public void Log_out_asks_first_then_forgets_the_customer_and_opens_the_main_page_as_a_guest()
        {
            LogIn();
            var menu = OpenMenu();
            Tap(Find<Grid>(menu, "grid_log_out"));
            // Declining keeps both the customer key and the registered flag.
            Answer(false);
            Assert.Equal("1", Run(() => Application.Current.Properties["pk_customer"]));
            Assert.True(Run(() => Function.StaticVariable.Information.Is_register));

            Tap(Find<Grid>(menu, "grid_log_out"));
            Answer(true);
            // Confirming replaces the stack with a new main page as its only page.
            Until(() => Nav.Navigation.NavigationStack.Count == 1 && Nav.RootPage != menu, "the new main page alone");
            Home();
            Assert.Equal("0", Run(() => Application.Current.Properties["pk_customer"]));
            Assert.False(Run(() => Function.StaticVariable.Information.Is_register));
            Assert.Equal("", Run(() => Function.StaticVariable.Information.NameFamily_customer));
            var guest = OpenMenu();
            // A guest's menu shows the login button and hides the log-out row.
            Assert.True(Run(() => guest.FindByName<Button>("btn_register").IsVisible && !guest.FindByName<Grid>("grid_log_out").IsVisible));
        }

        [Fact]
        public void File_keeps_both_keys_in_the_app_properties_and_reads_a_missing_one_as_0()
        {
            Home();
            Run(() =>
            {
                var properties = Application.Current.Properties;
                // Both keys are removed so the reads below see them as missing.
                properties.Remove("pk_customer");
                properties.Remove("pk_sales_factor_movaghat");
                Assert.Equal("0", AppFile.ReadFromFile(VariableFile.Pk_customer));
                Assert.Equal("0", AppFile.ReadFromFile(VariableFile.Pk_sales_factor_interim));
                AppFile.WriteToFile(VariableFile.Pk_customer, "7");
                AppFile.WriteToFile(VariableFile.Pk_sales_factor_interim, "9");
                // Pk_sales_factor_interim is kept under the property key pk_sales_factor_movaghat.
                Assert.Equal(("7", "9"), (properties["pk_customer"], properties["pk_sales_factor_movaghat"]));
                Assert.Equal("7", AppFile.ReadFromFile(VariableFile.Pk_customer));
                Assert.Equal("9", AppFile.ReadFromFile(VariableFile.Pk_sales_factor_interim));
            });
        }

        private static MaterialTextField Field(Page page, string name) => Find<MaterialTextField>(page, name);

        /// <summary>Opens the side menu afresh, as a user does, so it is laid out for the sign-in state.</summary>
        private static Pages.MainPage OpenMenu()
        {
            var menu = Menu;
            // Setting false first makes the true a real change even when the menu is already open,
            // so the menu is presented again.
            Run(() => { menu.IsPresented = false; menu.IsPresented = true; });
            return menu;
        }

        private static LogInPage OpenLogIn()
        {
            Click(Find<Button>(OpenMenu(), "btn_register"));
            return Current<LogInPage>();
        }

        /// <summary>Types the text, presses the button and gives the field's error, which must be shown.</summary>
        private static string Refused(Page page, string button, MaterialTextField field, string text)
        {
            Type(field, text);
            Click(Find<Button>(page, button));
            // Returns null when no error is shown, which makes the Assert.Equal in each caller
            // fail.
            return Run(() => field.HasError ? field.ErrorText : null);
        }

        private static void TypeCode(ReceiveSMSConfirmationPage page, string code)
        {
            // The code goes in one character per field, txt_code1 to txt_code5, so it needs at
            // least five characters.
            for (int i = 0; i < 5; i++)
                Type(Find<MaterialTextField>(page, "txt_code" + (i + 1)), code[i].ToString());
        }

        /// <summary>A new main page, the only page of the stack, signed in.</summary>
        private static MainPageTab SignedInMainPage(Pages.MainPage old)
        {
            // The wait ends only when the root is a main page other than old and is the only page;
            // with old null, any main page passes.
            Until(() => Nav.Navigation.NavigationStack.Count == 1 && Nav.RootPage is Pages.MainPage && Nav.RootPage != old, "the new main page alone");
            var tab = Home();
            Assert.True(Run(() => Function.StaticVariable.Information.Is_register));
            return tab;
        }
    }
}

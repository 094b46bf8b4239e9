/*
 * Builds a popup page that registers itself with Function.Popup when constructed, tints its
 * backdrop, and pops the topmost popup from its button handler.
 */
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Enums;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Popup
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PageAlertNoConnection : PopupPage
    {
        public PageAlertNoConnection()
        {
            InitializeComponent();
            // Message_try_catchAsync shows this instance, with the retry handler the page hangs on it.
            Function.Popup.Set_pageAlertNoConnection(this);
            // The hex colour is opaque, so MultiplyAlpha(0.6) leaves the backdrop at 60 percent
            // opacity.
            BackgroundColor = Color.FromHex("#ABADAE").MultiplyAlpha(0.6);
        }

        private async void Btn_connect_to_server_Clicked(object sender, EventArgs e)
        {
            // PopAsync removes the topmost popup, which is this page only while nothing has been
            // pushed above it.
            await PopupNavigation.Instance.PopAsync();
        }
    }
}

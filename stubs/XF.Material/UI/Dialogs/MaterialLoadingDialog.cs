// Small working replacement of XF.Material: the loading dialog, a popup with a spinner and a message.
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace XF.Material.Forms.UI.Dialogs
{
    internal class MaterialLoadingDialog : PopupPage, IMaterialModalPage
    {
        public MaterialLoadingDialog(string message)
        {
            CloseWhenBackgroundIsClicked = false;
            BackgroundColor = Color.FromRgba(0, 0, 0, 0.4);
            Content = new Frame
            {
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = 4,
                Content = new StackLayout
                {
                    Orientation = StackOrientation.Horizontal,
                    Children =
                    {
                        new ActivityIndicator { IsRunning = true },
                        new Label { Text = message, VerticalTextAlignment = TextAlignment.Center },
                    }
                }
            };
        }

        public async Task DismissAsync()
        {
            if (PopupNavigation.Instance.PopupStack.Contains(this))
                await PopupNavigation.Instance.RemovePageAsync(this);
        }

        public void Dispose()
        {
            _ = DismissAsync();
        }
    }
}

// Small working replacement of XF.Material: the dialog of SelectActionAsync, a popup with a title
// and one tappable row (a Label with a TapGestureRecognizer) per action. Tapping a row closes it
// with that row's index; closing it any other way (a tap on the background, or popping it) gives -1.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace XF.Material.Forms.UI.Dialogs
{
    internal class MaterialSelectDialog : PopupPage
    {
        private readonly TaskCompletionSource<int> _result = new TaskCompletionSource<int>();
        private int _chosen = -1;

        public MaterialSelectDialog(string title, IList<string> actions)
        {
            BackgroundColor = Color.Transparent;
            var rows = new StackLayout { Spacing = 0 };
            for (int i = 0; i < actions.Count; i++)
            {
                int index = i;
                var row = new Label { Text = actions[i], Padding = new Thickness(16, 12) };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => Close(index);
                row.GestureRecognizers.Add(tap);
                rows.Children.Add(row);
            }

            var background = new BoxView { Color = Color.FromRgba(0, 0, 0, 0.4) };
            var backgroundTap = new TapGestureRecognizer();
            backgroundTap.Tapped += (s, e) =>
            {
                if (CloseWhenBackgroundIsClicked)
                    Close(-1);
            };
            background.GestureRecognizers.Add(backgroundTap);

            Content = new Grid
            {
                Children =
                {
                    background,
                    new Frame
                    {
                        Margin = new Thickness(24),
                        Padding = new Thickness(0, 16, 0, 8),
                        CornerRadius = 4,
                        VerticalOptions = LayoutOptions.Center,
                        Content = new StackLayout
                        {
                            Children =
                            {
                                new Label { Text = title, FontAttributes = FontAttributes.Bold, Padding = new Thickness(16, 0, 16, 8) },
                                new ScrollView { Content = rows },
                            }
                        }
                    },
                }
            };
            Disappearing += (s, e) => _result.TrySetResult(_chosen);
        }

        /// <summary>The chosen index, set when the dialog leaves the popup stack.</summary>
        public Task<int> Result => _result.Task;

        private async void Close(int index)
        {
            if (!PopupNavigation.Instance.PopupStack.Contains(this))
                return;
            _chosen = index;
            await PopupNavigation.Instance.RemovePageAsync(this);
        }
    }
}

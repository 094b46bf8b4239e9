// Small working replacement of the Sharpnado tabs plug-in: BadgeView, a small rounded box with a
// text, shown on a tab while the text is not empty.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    public class BadgeView : Frame
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(BadgeView), null,
                propertyChanged: (b, o, n) => ((BadgeView)b).IsVisible = !string.IsNullOrEmpty((string)n));

        public BadgeView()
        {
            IsVisible = false;
            HasShadow = false;
            CornerRadius = 8;
            Padding = new Thickness(4, 1);
            HorizontalOptions = LayoutOptions.End;
            VerticalOptions = LayoutOptions.Start;
            var label = new Label { TextColor = Color.White, FontSize = 10, HorizontalTextAlignment = TextAlignment.Center };
            label.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Content = label;
        }

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }
    }
}

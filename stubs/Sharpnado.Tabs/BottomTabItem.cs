// Small working replacement of the Sharpnado tabs plug-in: BottomTabItem, a tab showing an icon over
// a label, with an optional badge in its corner; the label takes SelectedTabColor while the tab is
// selected and UnselectedLabelColor otherwise.
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    /// <summary>
    /// Stacks a 24-high icon over a label bound to the tab's own properties, and adds any Badge to
    /// the same grid. In this stub IsSelected and the colour properties recolour only the label,
    /// whereas Sharpnado's tab also tints the icon with SelectedTabColor.
    /// </summary>
    public class BottomTabItem : ContentView
    {
        public static readonly BindableProperty IconImageSourceProperty =
            BindableProperty.Create(nameof(IconImageSource), typeof(ImageSource), typeof(BottomTabItem), null);

        public static readonly BindableProperty LabelProperty =
            BindableProperty.Create(nameof(Label), typeof(string), typeof(BottomTabItem), null);

        public static readonly BindableProperty BadgeProperty =
            BindableProperty.Create(nameof(Badge), typeof(BadgeView), typeof(BottomTabItem), null,
                propertyChanged: (b, o, n) => ((BottomTabItem)b).OnBadgeChanged((BadgeView)o, (BadgeView)n));

        public static readonly BindableProperty SelectedTabColorProperty =
            BindableProperty.Create(nameof(SelectedTabColor), typeof(Color), typeof(BottomTabItem), Color.Black,
                propertyChanged: (b, o, n) => ((BottomTabItem)b).UpdateColor());

        public static readonly BindableProperty UnselectedLabelColorProperty =
            BindableProperty.Create(nameof(UnselectedLabelColor), typeof(Color), typeof(BottomTabItem), Color.Gray,
                propertyChanged: (b, o, n) => ((BottomTabItem)b).UpdateColor());

        public static readonly BindableProperty LabelSizeProperty =
            BindableProperty.Create(nameof(LabelSize), typeof(double), typeof(BottomTabItem), 12.0);

        public static readonly BindableProperty FontFamilyProperty =
            BindableProperty.Create(nameof(FontFamily), typeof(string), typeof(BottomTabItem), null);

        private readonly Grid _grid;
        private readonly Label _label = new Label { HorizontalTextAlignment = TextAlignment.Center };
        private bool _isSelected;

        public BottomTabItem()
        {
            var icon = new Image { HeightRequest = 24, HorizontalOptions = LayoutOptions.Center };
            icon.SetBinding(Image.SourceProperty, new Binding(nameof(IconImageSource), source: this));
            _label.SetBinding(Xamarin.Forms.Label.TextProperty, new Binding(nameof(Label), source: this));
            _label.SetBinding(Xamarin.Forms.Label.FontSizeProperty, new Binding(nameof(LabelSize), source: this));
            _label.SetBinding(Xamarin.Forms.Label.FontFamilyProperty, new Binding(nameof(FontFamily), source: this));
            _grid = new Grid
            {
                Children =
                {
                    new StackLayout { Spacing = 2, VerticalOptions = LayoutOptions.Center, Children = { icon, _label } },
                }
            };
            Content = _grid;
            UpdateColor();
        }

        public ImageSource IconImageSource
        {
            get { return (ImageSource)GetValue(IconImageSourceProperty); }
            set { SetValue(IconImageSourceProperty, value); }
        }

        public string Label
        {
            get { return (string)GetValue(LabelProperty); }
            set { SetValue(LabelProperty, value); }
        }

        public BadgeView Badge
        {
            get { return (BadgeView)GetValue(BadgeProperty); }
            set { SetValue(BadgeProperty, value); }
        }

        public Color SelectedTabColor
        {
            get { return (Color)GetValue(SelectedTabColorProperty); }
            set { SetValue(SelectedTabColorProperty, value); }
        }

        public Color UnselectedLabelColor
        {
            get { return (Color)GetValue(UnselectedLabelColorProperty); }
            set { SetValue(UnselectedLabelColorProperty, value); }
        }

        public double LabelSize
        {
            get { return (double)GetValue(LabelSizeProperty); }
            set { SetValue(LabelSizeProperty, value); }
        }

        public string FontFamily
        {
            get { return (string)GetValue(FontFamilyProperty); }
            set { SetValue(FontFamilyProperty, value); }
        }

        /// <summary>Set by the TabHostView holding the tab.</summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            internal set
            {
                _isSelected = value;
                UpdateColor();
            }
        }

        private void OnBadgeChanged(BadgeView oldBadge, BadgeView newBadge)
        {
            if (oldBadge != null)
                _grid.Children.Remove(oldBadge);
            if (newBadge != null)
                _grid.Children.Add(newBadge);
        }

        private void UpdateColor()
        {
            _label.TextColor = IsSelected ? SelectedTabColor : UnselectedLabelColor;
        }
    }
}

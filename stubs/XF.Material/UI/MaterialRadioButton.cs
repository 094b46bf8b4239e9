// Small working replacement of XF.Material: MaterialRadioButton, a mark and a text; a tap selects
// it, and SelectedChanged is raised whenever IsSelected changes.
using System;
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialRadioButton : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(MaterialRadioButton), null);

        public static readonly BindableProperty IsSelectedProperty =
            BindableProperty.Create(nameof(IsSelected), typeof(bool), typeof(MaterialRadioButton), false, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((MaterialRadioButton)b).OnIsSelectedChanged((bool)n));

        private readonly Label _mark = new Label { Text = "○", FontSize = 20, VerticalTextAlignment = TextAlignment.Center };
        private readonly Label _text = new Label { VerticalTextAlignment = TextAlignment.Center };

        public MaterialRadioButton()
        {
            _text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _mark, _text } };
            var tap = new TapGestureRecognizer();
            tap.Tapped += (s, e) => IsSelected = true;
            GestureRecognizers.Add(tap);
        }

        public event EventHandler<SelectedChangedEventArgs> SelectedChanged;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public bool IsSelected
        {
            get { return (bool)GetValue(IsSelectedProperty); }
            set { SetValue(IsSelectedProperty, value); }
        }

        private void OnIsSelectedChanged(bool isSelected)
        {
            // The mark here is a fixed text character, while XF.Material's radio button draws its
            // mark in colours set through its own properties.
            _mark.Text = isSelected ? "◉" : "○";
            SelectedChanged?.Invoke(this, new SelectedChangedEventArgs(isSelected));
        }
    }
}

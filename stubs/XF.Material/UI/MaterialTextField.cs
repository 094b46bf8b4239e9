// Small working replacement of XF.Material: MaterialTextField, an Entry with a leading icon and a
// line under it that shows the helper text, or the error text while HasError is set.
using System;
using Xamarin.Forms;

namespace XF.Material.Forms.UI
{
    public class MaterialTextField : ContentView
    {
        public static readonly BindableProperty TextProperty =
            BindableProperty.Create(nameof(Text), typeof(string), typeof(MaterialTextField), "", BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((MaterialTextField)b).TextChanged?.Invoke(b, new TextChangedEventArgs((string)o, (string)n)),
                coerceValue: (b, v) => v ?? "");

        /// <summary>
        /// The placeholder is just the Entry's own hint in this stub, so it does not float above
        /// the typed text as it does in XF.Material's field.
        /// </summary>
        public static readonly BindableProperty PlaceholderProperty =
            BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(MaterialTextField), null);

        public static readonly BindableProperty InputTypeProperty =
            BindableProperty.Create(nameof(InputType), typeof(MaterialTextFieldInputType), typeof(MaterialTextField), MaterialTextFieldInputType.Text,
                propertyChanged: (b, o, n) => ((MaterialTextField)b).UpdateInputType());

        public static readonly BindableProperty ReturnTypeProperty =
            BindableProperty.Create(nameof(ReturnType), typeof(ReturnType), typeof(MaterialTextField), ReturnType.Default);

        public static readonly BindableProperty MaxLengthProperty =
            BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(MaterialTextField), int.MaxValue);

        public static readonly BindableProperty LeadingIconProperty =
            BindableProperty.Create(nameof(LeadingIcon), typeof(ImageSource), typeof(MaterialTextField), null,
                propertyChanged: (b, o, n) => ((MaterialTextField)b)._icon.IsVisible = n != null);

        public static readonly BindableProperty HelperTextProperty =
            BindableProperty.Create(nameof(HelperText), typeof(string), typeof(MaterialTextField), null,
                propertyChanged: (b, o, n) => ((MaterialTextField)b).UpdateAssistive());

        public static readonly BindableProperty ErrorTextProperty =
            BindableProperty.Create(nameof(ErrorText), typeof(string), typeof(MaterialTextField), null,
                propertyChanged: (b, o, n) => ((MaterialTextField)b).UpdateAssistive());

        public static readonly BindableProperty HasErrorProperty =
            BindableProperty.Create(nameof(HasError), typeof(bool), typeof(MaterialTextField), false,
                propertyChanged: (b, o, n) => ((MaterialTextField)b).UpdateAssistive());

        private readonly Entry _entry = new Entry { HorizontalOptions = LayoutOptions.FillAndExpand };
        private readonly Image _icon = new Image { WidthRequest = 24, HeightRequest = 24, VerticalOptions = LayoutOptions.Center, IsVisible = false };
        private readonly BoxView _line = new BoxView { HeightRequest = 1, Color = Color.Gray };
        private readonly Label _assistive = new Label { FontSize = 12, IsVisible = false };

        public MaterialTextField()
        {
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            _entry.SetBinding(Entry.ReturnTypeProperty, new Binding(nameof(ReturnType), source: this));
            _entry.SetBinding(InputView.MaxLengthProperty, new Binding(nameof(MaxLength), source: this));
            _icon.SetBinding(Image.SourceProperty, new Binding(nameof(LeadingIcon), source: this));
            _entry.Completed += (s, e) => Completed?.Invoke(this, EventArgs.Empty);
            UpdateInputType();
            Content = new StackLayout
            {
                Spacing = 0,
                Children =
                {
                    new StackLayout { Orientation = StackOrientation.Horizontal, Children = { _icon, _entry } },
                    _line,
                    _assistive,
                }
            };
        }

        public event EventHandler<TextChangedEventArgs> TextChanged;

        public event EventHandler Completed;

        public string Text
        {
            get { return (string)GetValue(TextProperty); }
            set { SetValue(TextProperty, value); }
        }

        public string Placeholder
        {
            get { return (string)GetValue(PlaceholderProperty); }
            set { SetValue(PlaceholderProperty, value); }
        }

        public MaterialTextFieldInputType InputType
        {
            get { return (MaterialTextFieldInputType)GetValue(InputTypeProperty); }
            set { SetValue(InputTypeProperty, value); }
        }

        public ReturnType ReturnType
        {
            get { return (ReturnType)GetValue(ReturnTypeProperty); }
            set { SetValue(ReturnTypeProperty, value); }
        }

        public int MaxLength
        {
            get { return (int)GetValue(MaxLengthProperty); }
            set { SetValue(MaxLengthProperty, value); }
        }

        public ImageSource LeadingIcon
        {
            get { return (ImageSource)GetValue(LeadingIconProperty); }
            set { SetValue(LeadingIconProperty, value); }
        }

        public string HelperText
        {
            get { return (string)GetValue(HelperTextProperty); }
            set { SetValue(HelperTextProperty, value); }
        }

        public string ErrorText
        {
            get { return (string)GetValue(ErrorTextProperty); }
            set { SetValue(ErrorTextProperty, value); }
        }

        public bool HasError
        {
            get { return (bool)GetValue(HasErrorProperty); }
            set { SetValue(HasErrorProperty, value); }
        }

        /// <summary>Focuses the entry the user types in.</summary>
        public new bool Focus()
        {
            return _entry.Focus();
        }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == IsEnabledProperty.PropertyName)
                _entry.IsEnabled = IsEnabled;
        }

        private void UpdateInputType()
        {
            // Only the five kinds of this stub's enum are mapped, while XF.Material's input types
            // also cover kinds such as email and telephone.
            switch (InputType)
            {
                case MaterialTextFieldInputType.Plain:
                    _entry.Keyboard = Keyboard.Plain;
                    _entry.IsPassword = false;
                    break;
                case MaterialTextFieldInputType.Text:
                    _entry.Keyboard = Keyboard.Text;
                    _entry.IsPassword = false;
                    break;
                case MaterialTextFieldInputType.Numeric:
                    _entry.Keyboard = Keyboard.Numeric;
                    _entry.IsPassword = false;
                    break;
                case MaterialTextFieldInputType.Password:
                    _entry.Keyboard = Keyboard.Default;
                    _entry.IsPassword = true;
                    break;
                case MaterialTextFieldInputType.NumericPassword:
                    _entry.Keyboard = Keyboard.Numeric;
                    _entry.IsPassword = true;
                    break;
            }
        }

        private void UpdateAssistive()
        {
            _assistive.Text = HasError ? ErrorText : HelperText;
            // The error and helper colours are fixed red and gray here, while XF.Material takes
            // them from the field's colour properties.
            _assistive.TextColor = HasError ? Color.Red : Color.Gray;
            _assistive.IsVisible = !string.IsNullOrEmpty(_assistive.Text);
            _line.Color = HasError ? Color.Red : Color.Gray;
        }
    }
}

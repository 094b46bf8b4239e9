using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;

namespace DrariVia.Pages.Product
{
    public partial class ProductPage : TabbedPage
    {
        private sealed partial class az
        {
            internal object[] parentValues;

            /// <summary>
            /// Builds a fresh cell per call, so every row gets its own views; the binding context
            /// is left to the list, which supplies an item with Titr_description and
            /// Body_description.
            /// </summary>
            internal object LoadDataTemplate()
            {
                ViewCell cell = new ViewCell();
                Frame frame = new Frame();
                Grid grid = new Grid();
                Grid headerGrid = new Grid();
                Label titleLabel = new Label();
                Label bodyLabel = new Label();

                frame.Style = (Xamarin.Forms.Style)this.FindResource("style_frame");
                // Zero padding lets the header colour reach the frame's edges.
                frame.Padding = new Thickness(0.0);
                RowDefinition rowDefinition = new RowDefinition();
                // Both rows size to content, so a long body grows the card instead of being
                // clipped.
                rowDefinition.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto");
                grid.RowDefinitions.Add(rowDefinition);
                RowDefinition rowDefinition2 = new RowDefinition();
                rowDefinition2.Height = (GridLength)new GridLengthTypeConverter().ConvertFromInvariantString("auto");
                grid.RowDefinitions.Add(rowDefinition2);
                headerGrid.BackgroundColor = (Color)this.FindResource("BackGroundHeaderList");
                titleLabel.Style = (Xamarin.Forms.Style)this.FindResource("style_lbl_titr");
                Binding binding = new Binding();
                binding.Path = "Titr_description";
                titleLabel.SetBinding(Label.TextProperty, binding);
                headerGrid.Children.Add(titleLabel);
                grid.Children.Add(headerGrid);
                bodyLabel.Style = (Xamarin.Forms.Style)this.FindResource("style_lbl_field_list");
                // Without Row 1 the body would sit in row 0 on top of the header.
                bodyLabel.SetValue(Grid.RowProperty, 1);
                Binding binding2 = new Binding();
                binding2.Path = "Body_description";
                bodyLabel.SetBinding(Label.TextProperty, binding2);
                bodyLabel.Margin = new Thickness(5.0, 0.0);
                bodyLabel.HorizontalTextAlignment = TextAlignment.Start;
                grid.Children.Add(bodyLabel);
                frame.Content = grid;
                cell.View = frame;
                return cell;
            }

            private object FindResource(string key)
            {
                // Lookup order is parentValues first, then application resources; the first parent
                // whose Resources holds the key wins, so a local style overrides an app-wide one.
                if (this.parentValues != null)
                {
                    foreach (object parent in this.parentValues)
                    {
                        VisualElement element = parent as VisualElement;
                        object found;
                        if (element != null && element.Resources != null && element.Resources.TryGetValue(key, out found))
                        {
                            return found;
                        }
                    }
                }
                object value;
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out value))
                {
                    return value;
                }
                // A missing key returns null, which the callers cast straight to Style or Color;
                // the Color cast throws on null.
                return null;
            }
        }
    }
}

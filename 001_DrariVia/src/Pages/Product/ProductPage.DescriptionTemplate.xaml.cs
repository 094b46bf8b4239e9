/*
 * Builds the list cell for a product description in code: a framed two-row grid holding a header
 * title label and, below it, a body label. Both labels bind to properties of the cell's binding
 * context. Styles and colors are looked up first in the resources of the elements in parentValues,
 * in array order, and then in the application's resources.
 */
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using XF.Material.Forms.UI;

namespace DrariVia.Pages.Product
{
    public partial class ProductPage : TabbedPage
    {
        private sealed class DescriptionTemplate
        {
            /// <summary>
            /// When this is null, FindResource searches only the application's resources.
            /// </summary>
            internal object[] parentValues;

            internal object LoadDataTemplate()
            {
                ViewCell cell = new ViewCell();
                Frame frame = new Frame();
                Grid grid = new Grid();
                Grid headerGrid = new Grid();
                Label titleLabel = new Label();
                Label bodyLabel = new Label();

                frame.Style = (Style)FindResource("style_frame");
                frame.Padding = new Thickness(0);
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                // Color is a value type, so a key that is not found (a null result) throws when
                // unboxed here, while the Style casts just yield null.
                headerGrid.BackgroundColor = (Color)FindResource("BackGroundHeaderList");
                titleLabel.Style = (Style)FindResource("style_lbl_titr");
                titleLabel.SetBinding(Label.TextProperty, "Titr_description");
                headerGrid.Children.Add(titleLabel);
                grid.Children.Add(headerGrid);
                bodyLabel.Style = (Style)FindResource("style_lbl_field_list");
                // Row 1 puts the body below the header grid, which stays in the default row 0.
                Grid.SetRow(bodyLabel, 1);
                bodyLabel.SetBinding(Label.TextProperty, "Body_description");
                bodyLabel.Margin = new Thickness(5, 0);
                bodyLabel.HorizontalTextAlignment = TextAlignment.Start;
                grid.Children.Add(bodyLabel);
                frame.Content = grid;
                cell.View = frame;
                return cell;
            }

            private object FindResource(string key)
            {
                if (parentValues != null)
                {
                    foreach (object parent in parentValues)
                    {
                        // The first parent holding the key wins, so its value overrides the same
                        // key in later parents and in the application.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object found))
                        {
                            return found;
                        }
                    }
                }
                if (Application.Current != null && Application.Current.Resources != null && Application.Current.Resources.TryGetValue(key, out object value))
                {
                    return value;
                }
                return null;
            }
        }
    }
}

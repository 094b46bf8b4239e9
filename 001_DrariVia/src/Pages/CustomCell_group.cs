/*
 * Builds one row of the product group list: a framed two-column grid with a fixed 60-unit picture
 * column first and the group name filling the rest, both bound to the row's GroupProduct.
 */
using Xamarin.Forms;

namespace DrariVia.Pages
{
    /// <summary>
    /// A row of the product group list: the group's picture and name, bound to a GroupProduct.
    /// </summary>
    public class CustomCell_group : ViewCell
    {
        public CustomCell_group()
        {
            var frame = new Frame { Style = (Style)Application.Current.Resources["style_frame"] };
            // The star column takes whatever width is left after the 60-unit picture column.
            var grid = new Grid
            {
                ColumnDefinitions =
                {
                    new ColumnDefinition { Width = new GridLength(60) },
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
                }
            };

            var img_group = new Image
            {
                HeightRequest = 60,
                WidthRequest = 60,
                Aspect = Aspect.AspectFit,
                BackgroundColor = Color.Transparent
            };
            // Binds the group's Address_picture string, which Forms converts to an image source.
            img_group.SetBinding(Image.SourceProperty, "Address_picture");

            // Centered vertically so the name lines up with the middle of the 60-unit picture.
            var lbl_name_group = new Label { Style = (Style)Application.Current.Resources["style_lbl_name"], VerticalOptions = LayoutOptions.Center };
            lbl_name_group.SetBinding(Label.TextProperty, "Name_group");

            grid.Children.Add(img_group, 0, 0);
            grid.Children.Add(lbl_name_group, 1, 0);
            frame.Content = grid;
            View = frame;
        }
    }
}

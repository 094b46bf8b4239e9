using Xamarin.Forms;

namespace DrariVia.Pages
{
    /// <summary>
    /// A child row (basket or part) under an order line in CustomCell_order, bound to a
    /// SalesFactorDetailChildOutput.
    /// </summary>
    public class CustomCell_child : ViewCell
    {
        /// <summary>
        /// The row height: the platforms' default row for a ListView without uneven rows or a
        /// RowHeight, as the nested list in CustomCell_order is. SalesFactorDetail.Height_childs
        /// counts with it, and the 30-unit frame with style_frame's margin fits inside it.
        /// </summary>
        public const int Height_row = 44;

        public CustomCell_child()
        {
            var lbl_name_child = new Label { Style = (Style)Application.Current.Resources["style_lbl_field_list"] };
            lbl_name_child.SetBinding(Label.TextProperty, "Name_child_complete");

            var lbl_amount_child = new Label { Style = (Style)Application.Current.Resources["style_lbl_number_green"] };
            lbl_amount_child.SetBinding(Label.TextProperty, "Sales_amount_child");

            var layout = new StackLayout { Style = (Style)Application.Current.Resources["style_StackLayoutHorizontal"] };
            layout.Children.Add(lbl_name_child);
            layout.Children.Add(lbl_amount_child);

            View = new Frame
            {
                Style = (Style)Application.Current.Resources["style_frame"],
                Padding = 2.5,
                HeightRequest = 30,
                HorizontalOptions = LayoutOptions.Start,
                Content = layout
            };
            Height = Height_row;
        }
    }
}

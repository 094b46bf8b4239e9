/*
 * Builds one order row for a list: a frame around a five-row grid that stacks a header with the
 * product name and edit and delete buttons, two lines of price and quantity labels, a nested list
 * of child rows, and a banner for complimentary items. Every value shown comes from bindings on
 * the row's binding context, so the cell keeps no row data of its own. Both buttons carry the
 * row's Pkey in CommandParameter. Their Clicked handlers turn it into an int and pass it to the
 * MainPageTab given to the constructor, which carries out the update or delete.
 */
using System;
using Xamarin.Forms;
using XF.Material.Forms.UI.Dialogs;

namespace DrariVia.Pages
{
    public class CustomCell_order : ViewCell
    {
        /// <summary>
        /// Owning page that the click handlers call back into. The handlers dereference it without
        /// a check, so the constructor must receive a non-null page.
        /// </summary>
        MainPageTab _mainPageTab;

        public CustomCell_order(MainPageTab _MainPageTab)
        {
            _mainPageTab = _MainPageTab;
            // Zero padding lets the header's background colour reach the edges of the frame.
            var frame = new Frame { Style = (Style)Application.Current.Resources["style_frame"], Padding = 0 };
            // Each of the five auto-height rows holds one section, placed in index order near the
            // end of the constructor.
            var grid_row = new Grid
            {
               
                RowDefinitions =
                {
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) },
                    new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) }
                },
            };

            // The product name takes the star column and the two buttons take fixed 40-unit
            // columns. The 35-unit buttons therefore fit inside the 40-unit header height.
            var grid_header = new Grid
            {
                HeightRequest = 40,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = (Color)Application.Current.Resources["BackGroundHeaderList"],
                ColumnDefinitions = {
                    new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
                    new ColumnDefinition { Width = new GridLength(40) },
                    new ColumnDefinition { Width = new GridLength(40) }
                }
            };

            var lbl_name_product = new Label
            {
                Style = (Style)Application.Current.Resources["style_label_header_list_order"]
            };
            lbl_name_product.SetBinding(Label.TextProperty, "Name_product");

            var btn_update = new ImageButton
            {
                HeightRequest = 35,
                BackgroundColor = Color.Transparent,
                Source = "edit_icon.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
               
            };
            // No Command is set. CommandParameter only stores the row's key so the Clicked handler
            // can read it back from the sender.
            btn_update.SetBinding(ImageButton.CommandParameterProperty, "Pkey");
            // Hides the edit button when the row's Not_is_complimentary is false. The delete
            // button below uses the same binding.
            btn_update.SetBinding(ImageButton.IsVisibleProperty, "Not_is_complimentary");
            btn_update.Clicked += ImageButton_update_Clicked;

            var btn_remove = new ImageButton
            {
                HeightRequest = 35,
                BackgroundColor = Color.Transparent,
                Source = "trash_icon.png",
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            btn_remove.SetBinding(ImageButton.CommandParameterProperty,"Pkey");
            btn_remove.SetBinding(ImageButton.IsVisibleProperty, "Not_is_complimentary");
            btn_remove.Clicked += ImageButton_delete_Clicked;

            grid_header.Children.Add(lbl_name_product, 0, 0);
            grid_header.Children.Add(btn_update, 1, 0);
            grid_header.Children.Add(btn_remove, 2, 0);

            var layout_top = new StackLayout
            {
                Style = (Style)Application.Current.Resources["style_StackLayoutHorizontal"],
            };
            var lbl_field1 = new Label { Style = (Style)Application.Current.Resources["style_lbl_field_list"] , Margin = new Thickness(5,0), Text = "فی مصرف کننده: "};
            var lbl_value1 = new Label { Style = (Style)Application.Current.Resources["style_lbl_number_red"] };
            lbl_value1.SetBinding(Label.TextProperty, "Sales_price1_format");

            // The 50-unit right margin keeps the second caption and value pair apart from the
            // first in the horizontal layout.
            var lbl_field2 = new Label { Style = (Style)Application.Current.Resources["style_lbl_field_list"], Margin = new Thickness(0,0,50,0), Text = "فی فروشگاه: "};
            var lbl_value2 = new Label { Style = (Style)Application.Current.Resources["style_lbl_number_green"] };
            lbl_value2.SetBinding(Label.TextProperty, "Sales_price2_format");

            layout_top.Children.Add(lbl_field1);
            layout_top.Children.Add(lbl_value1);
            layout_top.Children.Add(lbl_field2);
            layout_top.Children.Add(lbl_value2);

            var layout_bottom = new StackLayout
            {
                Style = (Style)Application.Current.Resources["style_StackLayoutHorizontal"],
            };
            var lbl_field3 = new Label { Style = (Style)Application.Current.Resources["style_lbl_field_list"], Margin = new Thickness(5, 0), Text = "تعداد: "};
            var lbl_value3 = new Label { Style = (Style)Application.Current.Resources["style_lbl_number_black"] };
            lbl_value3.SetBinding(Label.TextProperty, "Sales_amount");

            var lbl_field4 = new Label { Style = (Style)Application.Current.Resources["style_lbl_field_list"], Margin = new Thickness(0,0,50,0), Text = "جمع قابل پرداخت: "};
            var lbl_value4 = new Label { Style = (Style)Application.Current.Resources["style_lbl_number_black"] };
            lbl_value4.SetBinding(Label.TextProperty, "Sum_price_format");

            layout_bottom.Children.Add(lbl_field3);
            layout_bottom.Children.Add(lbl_value3);
            layout_bottom.Children.Add(lbl_field4);
            layout_bottom.Children.Add(lbl_value4);

            // Nested list for the row's child details. Its height comes from the bound
            // Height_childs value rather than from its own content, and its scroll bar stays
            // hidden.
            var listview = new ListView()
            {
                SeparatorVisibility = SeparatorVisibility.None,
                VerticalScrollBarVisibility = ScrollBarVisibility.Never

            };
            listview.SetBinding(ListView.IsVisibleProperty, "Is_child");
            listview.SetBinding(ListView.HeightRequestProperty, "Height_childs");
            listview.SetBinding(ListView.ItemsSourceProperty, "List_sales_factor_detail_child");
            // The DataTemplate creates a separate CustomCell_child for each item in
            // List_sales_factor_detail_child.
            listview.ItemTemplate = new DataTemplate(typeof(CustomCell_child));

            var lbl_complimentary = new Label
            {
                Text = "اشانتیون است",
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HorizontalTextAlignment = TextAlignment.Center,
                TextColor = (Color)Application.Current.Resources["WhiteColor"],
                BackgroundColor = (Color)Application.Current.Resources["GreenColor"],
                FontSize = 16
            };
            // The banner shows only when Is_complimentary is true. It is bound separately from the
            // buttons' Not_is_complimentary.
            lbl_complimentary.SetBinding(Label.IsVisibleProperty, "Is_complimentary");

            grid_row.Children.Add(grid_header, 0, 0);
            grid_row.Children.Add(layout_top, 0, 1);
            grid_row.Children.Add(layout_bottom, 0, 2);
            grid_row.Children.Add(listview, 0, 3);
            grid_row.Children.Add(lbl_complimentary, 0, 4);
            frame.Content = grid_row;
            // Assigning View makes the frame, and everything inside it, the visible content of the
            // cell.
            View = frame;

        }
        private void ImageButton_update_Clicked(object sender, EventArgs e)
        {
            // Reads the boxed Pkey back from the clicked button. Convert.ToInt32 turns a null
            // parameter into 0, so an unbound row would pass key 0 to the page.
            int ord_pkey = Convert.ToInt32((sender as ImageButton).CommandParameter);
            _mainPageTab.UpdateRowOrder(ord_pkey);
        }
        private void ImageButton_delete_Clicked(object sender, EventArgs e)
        {
            int ord_pkey = Convert.ToInt32((sender as ImageButton).CommandParameter);
            // Hands the key to the owning page, which decides how the row is removed. The handler
            // itself does no confirming or deleting.
            _mainPageTab.DeleteRowOrderQustionAsync(ord_pkey);
        }
    }
}

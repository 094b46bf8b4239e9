/*
 * Builds in code the data template for basket rows. Each row shows the bound product name beside
 * plus and minus buttons around a bound quantity, and each button passes its row's
 * Pk_product_basket as command parameter to a Clicked handler on this page.
 */
using System;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Product
{
    public partial class ProductPage : TabbedPage
    {
        /// <summary>
        /// Because this property is expression-bodied, every read creates a new DataTemplate, and
        /// the lambda runs once for each row the list creates.
        /// </summary>
        DataTemplate basketItemTemplate => new DataTemplate(() =>
        {
            Grid grid = new Grid();
            // The two star columns split the width 2:1, so a 300-unit row gives 200 to the count
            // controls and 100 to the name.
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(2, GridUnitType.Star) });
            grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });

            Grid countGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center
            };
            // The fixed 30-unit outer columns keep both buttons in place while the auto middle
            // column widens with the quantity's digits.
            countGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });
            countGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
            countGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(30) });

            ImageButton imgBtn_add = new ImageButton();
            imgBtn_add.SetDynamicResource(VisualElement.StyleProperty, "style_imageButton");
            imgBtn_add.Source = "plus_icon.png";
            imgBtn_add.HeightRequest = 20;
            imgBtn_add.WidthRequest = 20;
            // Every row shares one Clicked handler, so this bound key is the only per-row value
            // the button carries.
            imgBtn_add.SetBinding(ImageButton.CommandParameterProperty, "Pk_product_basket");
            imgBtn_add.Clicked += imgBtn_add_count_basket;
            countGrid.Children.Add(imgBtn_add);

            Label lbl_count = new Label();
            lbl_count.SetDynamicResource(VisualElement.StyleProperty, "style_lbl_number_black");
            Grid.SetColumn(lbl_count, 1);
            lbl_count.Margin = new Thickness(5, 0);
            lbl_count.SetBinding(Label.TextProperty, "Sales_factor_amount");
            countGrid.Children.Add(lbl_count);

            ImageButton imgBtn_minus = new ImageButton { StyleId = "imgBtn_minus_count_basket" };
            imgBtn_minus.SetDynamicResource(VisualElement.StyleProperty, "style_imageButton");
            imgBtn_minus.Source = "minus_icon.png";
            imgBtn_minus.SetBinding(ImageButton.CommandParameterProperty, "Pk_product_basket");
            Grid.SetColumn(imgBtn_minus, 2);
            imgBtn_minus.HeightRequest = 20;
            imgBtn_minus.WidthRequest = 20;
            imgBtn_minus.Clicked += imgBtn_minus_count_basket_Clicked;
            countGrid.Children.Add(imgBtn_minus);

            // No column is set here, so the count controls land in column 0, the wider one.
            grid.Children.Add(countGrid);

            Label lbl_name = new Label();
            lbl_name.SetBinding(Label.TextProperty, "Name_basket");
            lbl_name.SetDynamicResource(VisualElement.StyleProperty, "style_lbl_name");
            Grid.SetColumn(lbl_name, 1);
            grid.Children.Add(lbl_name);

            return grid;
        });
    }

}

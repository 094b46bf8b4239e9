/*
 * Builds the per-item template for a product page slide view: each item becomes a 150-high
 * transparent image bound to its Address_pic, inside a layout that fills its slot.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Product
{
    public partial class ProductPage : TabbedPage
    {
        public DataTemplate LoadDataTemplate()
        {
            // The factory runs each time content is created for an item, so each item gets its own
            // Image.
            return new DataTemplate(() =>
            {
                var img_slide = new Image
                {
                    HeightRequest = 150, BackgroundColor = Color.Transparent
                };
                img_slide.SetBinding(Image.SourceProperty, new Binding("Address_pic"));

                return new StackLayout
                {
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    Children =
                    {
                        img_slide
                    }
                };
            });
        }
    }
}

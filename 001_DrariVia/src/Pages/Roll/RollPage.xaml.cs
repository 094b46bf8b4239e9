/*
 * Displays the given header and body strings in two labels of a page.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Roll
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RollPage : ContentPage
    {
        public RollPage(string Body, string Header)
        {
            // Creates the labels from XAML, so it must run before they are set.
            InitializeComponent();
            lbl_body.Text = Body;
            lbl_header.Text = Header;
        }
    }
}

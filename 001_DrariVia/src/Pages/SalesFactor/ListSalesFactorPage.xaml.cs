/*
 * Lists the sales factors of a named collection and, when the user taps one, opens its detail page
 * with that factor's key and number.
 */
using DrariVia.Models;
using System.Collections.ObjectModel;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.SalesFactor
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListSalesFactorPage : ContentPage
    {
        public ListSalesFactorPage(string Name_collection, ObservableCollection<Models.SalesFactor> List_sales_factor)
        {
            InitializeComponent();

            // ToList binds a separate list, so items added to the observable collection later
            // won't show in the view.
            list_sales_factor.ItemsSource = List_sales_factor.ToList();
            Title = Title + " در " + Name_collection;
        }


        private void List_sales_factor_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            #region Checks & Exceptions
            // Index -1 arrives when selection is cleared, including by the reset below, so nothing
            // is navigated.
            if (e.SelectedItemIndex == -1) return;
            #endregion
            DrariVia.Models.SalesFactor ResultItemSelected = (DrariVia.Models.SalesFactor)e.SelectedItem;

            Navigation.PushAsync(new ListSalesFactorDetailPage(ResultItemSelected.Pkey, ResultItemSelected.Sales_factor_number));

            // Clearing the selection lets the same row be tapped again.
            list_sales_factor.SelectedItem = null;


        }
    } // End Class
} // End Namespace

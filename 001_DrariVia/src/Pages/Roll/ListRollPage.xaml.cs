/*
 * Lists the given Roll items and, when one is tapped, opens a RollPage built from its body and
 * header.
 */
using DrariVia.Models;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia.Pages.Roll
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ListRollPage : ContentPage
    {
        public ListRollPage(System.Collections.ObjectModel.ObservableCollection<Models.Roll> List_roll)
        {
            InitializeComponent();
            list_roll.ItemsSource = List_roll;
        }


        private void list_roll_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            // Clearing the selection below raises this event again with no selection, so that call
            // returns here.
            if (list_roll.SelectedItem == null)
                return;

            var item = (Models.Roll)list_roll.SelectedItem;
            Navigation.PushAsync(new RollPage(item.Body, item.Header));
            // Clearing the selection lets the same row be tapped again.
            list_roll.SelectedItem = null;
        }
    }
}

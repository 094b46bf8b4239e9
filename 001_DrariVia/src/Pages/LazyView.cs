using Xamarin.Forms;

namespace DrariVia.Pages
{
    /// <summary>
    /// One page of the tab switcher in MainPageTab. The page builds the view and sets it as
    /// Content; TView names the kind of view it holds.
    /// </summary>
    public class LazyView<TView> : ContentView where TView : View
    {
    }
}

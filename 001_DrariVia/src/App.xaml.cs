using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace DrariVia
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class App : Application
    {
        /// <summary>
        /// The menu page, whose detail is MainPageTab, opens inside a NavigationPage so every page
        /// can push the next one.
        /// </summary>
        public App()
        {
            InitializeComponent();
            MainPage = new NavigationPage(new Pages.MainPage());
        }
    }
}

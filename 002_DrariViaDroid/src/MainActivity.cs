/*
 * Starts the Android head: it initializes Forms, stores the screen width, then loads the shared
 * App.
 */
using Android.App;
using Android.OS;
using DrariVia.Function;
using Xamarin.Forms.Platform.Android;

namespace DrariVia.Droid
{
    [Activity(Label = "DrariVia", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Xamarin.Forms.Forms.Init(this, savedInstanceState);
            // Pixels divided by density, truncated: 1080 at 2.875 gives 375.65, stored as 375,
            // before App builds any page.
            StaticVariable.widthScreen = (int)(Resources.DisplayMetrics.WidthPixels / Resources.DisplayMetrics.Density);
            LoadApplication(new App());
        }
    }
}

// Small working replacement of XamEffects: Commands.Tap, a command run when the view is tapped
// (carried by a TapGestureRecognizer added to the view).
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamEffects
{
    public static class Commands
    {
        public static readonly BindableProperty TapProperty =
            BindableProperty.CreateAttached("Tap", typeof(ICommand), typeof(Commands), null, propertyChanged: OnTapChanged);

        public static void SetTap(BindableObject view, ICommand value)
        {
            view.SetValue(TapProperty, value);
        }

        private static void OnTapChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (View)bindable;
            var old = view.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault(g => oldValue != null && g.Command == oldValue);
            if (old != null)
                view.GestureRecognizers.Remove(old);
            if (newValue != null)
                view.GestureRecognizers.Add(new TapGestureRecognizer { Command = (ICommand)newValue });
        }
    }
}

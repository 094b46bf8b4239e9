// Plain stand-in for Xamarin.Forms' Android platform: the activity that loads the app and shows its pages
// the way the Android renderers do. A page being shown gets SendAppearing (its title is printed), a page
// being covered or taken away gets SendDisappearing: at start, when a NavigationPage's or TabbedPage's
// CurrentPage changes (push, pop, pop to root, removing or inserting pages), when a MasterDetailPage's
// Detail changes, and when a modal page is pushed or popped. Pages inside a shown page are shown with it;
// a shown page's title is printed again when it changes, as the toolbar shows it.
using Android.App;
using Android.OS;
using System;
using System.Collections.Generic;

namespace Xamarin.Forms.Platform.Android
{
    public class FormsAppCompatActivity : Activity
    {
        readonly HashSet<Page> shown = new HashSet<Page>();
        readonly HashSet<Page> followed = new HashSet<Page>();
        Application application;

        protected void LoadApplication(Application application)
        {
            this.application = application;
            Application.Current = application;
            application.ModalPushing += (sender, e) => Hide(Top());
            application.ModalPushed += (sender, e) => Show(e.Modal);
            application.ModalPopped += (sender, e) => { Hide(e.Modal); Show(Top()); };
            Show(application.MainPage);
            // Android starts the activity after creating it.
            MainLoop.Current.Post(application.SendStart);
        }

        Page Top()
        {
            IReadOnlyList<Page> modals = application.MainPage.Navigation.ModalStack;
            return modals.Count > 0 ? modals[modals.Count - 1] : application.MainPage;
        }

        static IEnumerable<Page> Inside(Page page)
        {
            if (page is FlyoutPage flyoutPage)
            {
                yield return flyoutPage.Flyout;
                yield return flyoutPage.Detail;
            }
            else if (page is IPageContainer<Page> container)
                yield return container.CurrentPage;
        }

        void Show(Page page)
        {
            if (!shown.Add(page))
                return;
            ((IPageController)page).SendAppearing();
            if (page is FlyoutPage flyoutPage)
                Follow(page, nameof(FlyoutPage.Detail), () => flyoutPage.Detail);
            else if (page is IPageContainer<Page> container)
                Follow(page, nameof(NavigationPage.CurrentPage), () => container.CurrentPage);
            else
            {
                PrintTitle(page);
                // Android's toolbar shows a shown page's new title.
                if (followed.Add(page))
                    page.PropertyChanged += (sender, e) =>
                    {
                        if (e.PropertyName == nameof(Page.Title) && shown.Contains(page))
                            PrintTitle(page);
                    };
            }
            foreach (Page inner in Inside(page))
                if (inner != null)
                    Show(inner);
        }

        static void PrintTitle(Page page) =>
            Console.WriteLine("[page] " + (string.IsNullOrEmpty(page.Title) ? page.GetType().Name : page.Title));

        void Hide(Page page)
        {
            if (!shown.Remove(page))
                return;
            foreach (Page inner in Inside(page))
                if (inner != null)
                    Hide(inner);
            ((IPageController)page).SendDisappearing();
        }

        // Swaps the page a shown container shows when the property naming it changes.
        void Follow(Page container, string property, Func<Page> inner)
        {
            if (!followed.Add(container))
                return;
            container.PropertyChanging += (sender, e) =>
            {
                if (e.PropertyName == property && shown.Contains(container) && inner() != null)
                    Hide(inner());
            };
            container.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == property && shown.Contains(container) && inner() != null)
                    Show(inner());
            };
        }
    }
}

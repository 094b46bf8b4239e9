// Small working replacement of the Sharpnado tabs plug-in: TabHostView lays its Tabs out in a row
// (inside the view tree, so they share the page's BindingContext); tapping a tab selects it, and a
// change of SelectedIndex raises SelectedTabIndexChanged.
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Sharpnado.Tabs
{
    /// <summary>
    /// Lays the tabs out in equal star-width columns, and each tap sets SelectedIndex. The tab at
    /// SelectedIndex is marked selected on each relayout and on each index change.
    /// </summary>
    public class TabHostView : ContentView
    {
        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabHostView), 0, BindingMode.TwoWay,
                propertyChanged: (b, o, n) => ((TabHostView)b).OnSelectedIndexChanged());

        /// <summary>
        /// The layout never reads TabType here, so the tabs always get fixed equal columns, unlike
        /// Sharpnado, where a scrollable TabType lets them scroll.
        /// </summary>
        public static readonly BindableProperty TabTypeProperty =
            BindableProperty.Create(nameof(TabType), typeof(TabType), typeof(TabHostView), TabType.Fixed);

        public static readonly BindableProperty IsSegmentedProperty =
            BindableProperty.Create(nameof(IsSegmented), typeof(bool), typeof(TabHostView), false,
                propertyChanged: (b, o, n) => ((TabHostView)b).LayoutTabs());

        private readonly Grid _grid = new Grid { ColumnSpacing = 0, RowSpacing = 0 };

        public TabHostView()
        {
            Tabs.CollectionChanged += OnTabsChanged;
            Content = _grid;
        }

        public event EventHandler<SelectedPositionChangedEventArgs> SelectedTabIndexChanged;

        public ObservableCollection<BottomTabItem> Tabs { get; } = new ObservableCollection<BottomTabItem>();

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public TabType TabType
        {
            get { return (TabType)GetValue(TabTypeProperty); }
            set { SetValue(TabTypeProperty, value); }
        }

        /// <summary>When true, thin lines separate the tabs.</summary>
        public bool IsSegmented
        {
            get { return (bool)GetValue(IsSegmentedProperty); }
            set { SetValue(IsSegmentedProperty, value); }
        }

        private void OnTabsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (BottomTabItem tab in e.NewItems)
                {
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, a) => SelectedIndex = Tabs.IndexOf((BottomTabItem)s);
                    tab.GestureRecognizers.Add(tap);
                }
            }
            LayoutTabs();
        }

        private void LayoutTabs()
        {
            _grid.Children.Clear();
            _grid.ColumnDefinitions.Clear();
            for (int i = 0; i < Tabs.Count; i++)
            {
                _grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                _grid.Children.Add(Tabs[i], i, 0);
                if (IsSegmented && i > 0)
                    _grid.Children.Add(new BoxView { Color = Color.White.MultiplyAlpha(0.5), WidthRequest = 1, HorizontalOptions = LayoutOptions.Start }, i, 0);
                Tabs[i].IsSelected = i == SelectedIndex;
            }
        }

        private void OnSelectedIndexChanged()
        {
            for (int i = 0; i < Tabs.Count; i++)
                Tabs[i].IsSelected = i == SelectedIndex;
            SelectedTabIndexChanged?.Invoke(this, new SelectedPositionChangedEventArgs(SelectedIndex));
        }
    }
}

/*
 * Builds a three-tab shopping screen: a basket, a home page laid out from the server, and a tree
 * of product groups. Each tab is filled from a web API through StaticVariable.client, and each
 * request is posted as a JSON body. FillAsync adds the views to Switcher in the order 0 basket, 1
 * home, 2 groups, which matches the cases in TabHostView_SelectedTabIndexChanged. Taps on home
 * tiles and group rows share state through _pk_parent: a tile sets it and switches to tab 2, and
 * FillListGroupAsync draws that level. The basket lines, their count and their total live in
 * _list_sales_factor_detail and StaticVariable.Information. Deleting a line takes two steps: a
 * confirmation popup, then a server call that updates those values locally.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Collections.ObjectModel;
using DrariVia.Models;
using DrariVia.Function;
using DrariVia.Enum;
using XF.Material.Forms.UI.Dialogs;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System.Text;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Services;
using DrariVia.Pages.Popup;
using DrariVia.Pages.Product;
using Xamarin.Essentials;
using DrariVia.Pages.Customer;

namespace DrariVia.Pages
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainPageTab : ContentPage
    {
        /// <summary>
        /// Holds the basket badge text that the XAML binding to count_order reads.
        /// </summary>
        private string _count_order = "";

        /// <summary>
        /// Every set raises PropertyChanged under this name, even when the text does not change, so
        /// the bound badge redraws each time. Because BindingContext is this page, the XAML binding
        /// finds the property here.
        /// </summary>
        public string count_order
        {
            get => _count_order;
            set
            {
                _count_order = value;
                OnPropertyChanged("count_order");
            }
        }
        /// <summary>
        /// Tells PageAlertNoConnection_Disappearing whether to rebuild the tabs. Only the catch in
        /// FillHomePageAsync sets Received, and the handler puts it back to None after it has read
        /// it.
        /// </summary>
        private TypeConnect _typeConnect = TypeConnect.None;
        /// <summary>
        /// Key of the group whose children the group tab lists; 0 is the top level. Home tiles set
        /// it before switching to tab 2, ListView_group_ItemSelected moves it down a level, and
        /// Btn_search_Clicked moves it up to the stored Pk_parent.
        /// </summary>
        private int _pk_parent = 0;
        /// <summary>
        /// Holds the key of the basket line between the confirmation popup and the server delete.
        /// DeleteRowOrderQustionAsync sets it, and DeleteRowOrderAsync reads it after the popup
        /// closes, so both steps act on the same line.
        /// </summary>
        private int _pk_delete = 0;
        /// <summary>
        /// A single instance is kept for the life of the page, so FillListGroupAsync can set
        /// ItemsSource on it no matter how many times FillAsync rebuilds the LazyView that wraps
        /// it.
        /// </summary>
        private ListView _listView_group = new ListView() { HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None };
        /// <summary>
        /// Selection is turned off, so tapping a basket row does nothing by itself; each row is a
        /// CustomCell_order that receives this page.
        /// </summary>
        private ListView _listView_order = new ListView() { HasUnevenRows = true, SeparatorVisibility = SeparatorVisibility.None, SelectionMode = ListViewSelectionMode.None };
        /// <summary>
        /// Kept as a field because CreateListOrder places it in the layout once, while
        /// FillListOrderAsync and DeleteRowOrderAsync later change its Text.
        /// </summary>
        private Label _lbl_sum_order = new Label() { Style = ((Style)Xamarin.Forms.Application.Current.Resources["style_lbl_number_trolly"]), FontSize = 14, Text = "0" };
        /// <summary>
        /// The page's own copy of the basket lines. The ListView is given a ToList snapshot of it,
        /// so a change here only shows after ItemsSource is set again, as both FillListOrderAsync
        /// and DeleteRowOrderAsync do.
        /// </summary>
        private ObservableCollection<SalesFactorDetail> _list_sales_factor_detail = new ObservableCollection<SalesFactorDetail>();
        /// <summary>
        /// Cleared while the tab handler is working and set again when it ends. A
        /// SelectedTabIndexChanged event raised during the awaited refresh therefore skips the
        /// handler body instead of starting a second load.
        /// </summary>
        private Boolean _is_TabHostView_SelectedTabIndexChanged=true;
        /// <summary>
        /// True while the group tab shows a sub-level. In that state btn_search carries the back
        /// icon and Btn_search_Clicked climbs a level instead of opening product search.
        /// </summary>
        private Boolean _is_show_search = false;

        public MainPageTab()
        {
            // Set before InitializeComponent, so bindings such as count_order resolve against this
            // page as soon as the XAML is loaded.
            BindingContext = this;
            InitializeComponent();
            // FillAsync is async void. The constructor does not wait for it, so the page shows
            // while the home page request and its loading dialog are still running.
            FillAsync();
            Appearing += MainPageTab_Appearing;
        }
        /// <summary>
        /// Runs each time the page comes back into view, for example after returning from a
        /// ProductPage. It copies the shared basket count into the badge, and reloads the basket
        /// from the server only if tab 0 is showing.
        /// </summary>
        async private void MainPageTab_Appearing(object sender, EventArgs e)
        {
            count_order = StaticVariable.Information.Count_sales_factor.ToString();
            if (tabHostView.SelectedIndex == 0)
            {
                await FillListOrderAsync();
            }
        }

        /// <summary>
        /// Every tab switch resets btn_search to search mode and sets the page title. Tab 0 reloads
        /// the basket from the server each time, and tab 2 draws the level for the current
        /// _pk_parent. Tab 1 only changes the title and keeps the content built in FillAsync.
        /// </summary>
        async private void TabHostView_SelectedTabIndexChanged(object sender, SelectedPositionChangedEventArgs e)
        {
            if (_is_TabHostView_SelectedTabIndexChanged)
            {
                _is_TabHostView_SelectedTabIndexChanged = false;
                btn_search.IconImageSource = "search_icon.png";
                _is_show_search = false;
                switch (tabHostView.SelectedIndex)
                {
                    case 0:
                        Title = "سبد خرید";
                        await FillListOrderAsync();
                        break;
                    case 1:
                        Title = "صفحه اصلی";
                        break;
                    case 2:
                        Title = "گروه محصولات";
                        // This case is also reached when a home tile sets _pk_parent and then
                        // selects index 2, so the children of the tapped group are drawn here.
                        await FillListGroupAsync();
                        break;
                }
                _is_TabHostView_SelectedTabIndexChanged = true;
            }
        }
        /// <summary>
        /// When a no-connection alert closes, a Received state rebuilds all three tabs through
        /// FillAsync; any other state only resets. Only the home page load sets Received, so
        /// failures in the basket or group loads do not cause a rebuild.
        /// </summary>
        private void PageAlertNoConnection_Disappearing(object sender, EventArgs e)
        {
            switch (_typeConnect)
            {
                case TypeConnect.Received:
                    FillAsync();
                    break;
            }
            _typeConnect = TypeConnect.None;
        }

        /// <summary>
        /// In a sub-level the button works as back. It looks up the shown group, moves _pk_parent
        /// to that group's Pk_parent and redraws. For example, showing group 12 whose Pk_parent is
        /// 3 goes to group 3's children; from a group whose Pk_parent is 0 it returns to the top
        /// list, where FillListGroupAsync turns the button back into search. At the top level it
        /// opens the product search page.
        /// </summary>
        async private void Btn_search_Clicked(object sender, EventArgs e)
        {
            if (_is_show_search)
            {
                // The lookup reads StaticVariable.list_group_product, which is already filled
                // here, because _is_show_search only becomes true after FillListGroupAsync has
                // loaded that list.
                _pk_parent = StaticVariable.list_group_product.SingleOrDefault(p => p.Pkey == _pk_parent).Pk_parent;
                await FillListGroupAsync();
            }
            else
            {
                ListProductPage listProductPage = new ListProductPage("جست جوی محصول", 0, 0);
                await Navigation.PushAsync(listProductPage);
            }
        }

        /// <summary>
        /// Handles taps in the horizontal card strips built by Create_colletion_group. An item with
        /// Has_complimentary opens a product list titled with its name. Any other item becomes the
        /// current group and switches to tab 2, where the tab handler loads its children.
        /// </summary>
        async private void CollectionView_collection_group_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var collectionview = (CollectionView)sender;

            if (collectionview.SelectedItem == null)
                return;
            Page_home_object_detail row_group = (Page_home_object_detail)collectionview.SelectedItem;

            if (row_group.Has_complimentary)
            {
                await Navigation.PushAsync(new ListProductPage("محصولات " + row_group.Name_item_desing, row_group.Pk_set, 0));
            }
            else
            {
                _pk_parent = row_group.Pk_set;
                tabHostView.SelectedIndex = 2;
            }
            // Clearing the selection lets the same card be tapped again. The SelectionChanged
            // event that clearing raises hits the null check at the top and returns.
            collectionview.SelectedItem = null;
        }

        /// <summary>
        /// Opens the product page for the tapped card in a special-products strip, using its
        /// Pk_set. Resetting the selection raises the event again, and the null check absorbs it.
        /// </summary>
        async private void CollectionView_product_SelectionChangedAsync(object sender, SelectionChangedEventArgs e)
        {
            var collectionview = (CollectionView)sender;

            if (collectionview.SelectedItem == null)
                return;
            await Navigation.PushAsync(new ProductPage(((Page_home_object_detail)collectionview.SelectedItem).Pk_set));
            collectionview.SelectedItem = null; 
        }

        /// <summary>
        /// Reads the "pk_header,pk_set" pair that Create_colletion_group stores in each tile, so
        /// "7,42" means section 7 and item 42. A pk_set of 0 is ignored. Otherwise it finds the
        /// section by header key and the item by set key, then either opens a product list or opens
        /// the group on tab 2, the same way the card strip does.
        /// </summary>
        async private void ImageButton_group_product_ClickedAsync(object sender, EventArgs e)
        {
            string[] pk_input = ((ImageButton)sender).CommandParameter.ToString().Split(',');
            int pk_header = Convert.ToInt32(pk_input[0]);
            int pk_set = Convert.ToInt32(pk_input[1]);
            if (pk_set == 0)
                return;
            Page_home_object_detail row_group = StaticVariable.Information.list_page_home_collection.SingleOrDefault(p => p.Pkey == pk_header).List_page_home_object_detail.Where(p => p.Pk_set == pk_set).FirstOrDefault();
            if (row_group.Has_complimentary)
            {
                await Navigation.PushAsync(new ListProductPage("محصولات " + row_group.Name_item_desing, row_group.Pk_set, 0));
            }
            else
            {
                _pk_parent = pk_set;
                tabHostView.SelectedIndex = 2;
            }
        }

        /// <summary>
        /// A group marked Not_has_next_level opens its product list. Any other group becomes
        /// _pk_parent and the list redraws one level deeper. Clearing SelectedItem raises
        /// ItemSelected again with null, and the first check returns on it.
        /// </summary>
        async private void ListView_group_ItemSelected(object sender, SelectedItemChangedEventArgs e)
        {
            if (e.SelectedItem == null)
                return;
            GroupProduct row_group = (GroupProduct)e.SelectedItem;
            if (row_group.Not_has_next_level)
            {
                await Navigation.PushAsync(new ListProductPage(row_group.Name_group, row_group.Pkey, 0));
            }
            else
            {
                _pk_parent = row_group.Pkey;
                await FillListGroupAsync();
            }
            _listView_group.SelectedItem = null;
        }

        /// <summary>
        /// An empty basket does nothing. Otherwise a customer who is not registered is sent to
        /// LogInPage, and a registered one goes to the address list, which receives true.
        /// </summary>
        private void Btn_complete_order_Clicked(object sender, EventArgs e)
        {
            if (_list_sales_factor_detail.Count() == 0)
            {

            }
            else
            {
                if (!StaticVariable.Information.Is_register)
                {
                    Navigation.PushAsync(new LogInPage());
                }
                else
                {
                    Navigation.PushAsync(new ListAddressCustomerPage(true));
                }
            }
        }
        /// <summary>
        /// Runs when the delete question popup closes. The delete starts only when Rtn_result is
        /// true, and it acts on the line saved in _pk_delete.
        /// </summary>
        private void PageAlert_qustion_delete_row_order_Disappearing(object sender, EventArgs e)
        {
            if (((PageAlert)sender).Rtn_result)
            {
                DeleteRowOrderAsync();
            }
        }

        /// <summary>
        /// The order of the Add calls sets the tab indexes (basket 0, home 1, groups 2) that the
        /// tab handler switches on. The home view is awaited before it is added, so the group view
        /// is added only after the home request has finished or failed. The switcher then opens on
        /// the home tab.
        /// </summary>
        async private void FillAsync()
        {
            // A retry after a failed load starts the three tab views over.
            Switcher.Children.Clear();
            // Each call builds a new basket grid, but the grid reuses the _listView_order and
            // _lbl_sum_order fields, so later basket loads still update the view on screen.
            LazyView<Grid> list_order = new LazyView<Grid>() { Content = CreateListOrder() };
            Switcher.Children.Add(list_order);

            // FillHomePageAsync returns its ScrollView whether or not the load succeeded. After a
            // failure the home tab holds an empty scroll view.
            LazyView<Grid> home_page = new LazyView<Grid>() { Content = await FillHomePageAsync() };
            Switcher.Children.Add(home_page);

            LazyView<ListView> list_group = new LazyView<ListView>() { Content = CreateListGroup() };
            Switcher.Children.Add(list_group);
            Switcher.SelectedIndex = 1;
        }

        /// <summary>
        /// Posts the collection key and the stored customer key to HomePageCollection. On OK it
        /// copies the customer figures into StaticVariable.Information and rebuilds
        /// list_page_home_collection from the response. It then lays out each section in its own
        /// grid row, choosing the builder by Type_desing. A non-OK answer shows the server's
        /// Message, and an exception shows the error and may arm a rebuild through _typeConnect.
        /// </summary>
        async private Task<View> FillHomePageAsync()
        {
            ScrollView scrollView = new ScrollView();

            // The loading dialog is shown before the try, so every branch below dismisses it
            // before it shows any other popup.
            IMaterialModalPage loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Received);
            try
            {
      
                Uri uri = new Uri(string.Format(StaticVariable.AddressApi + "HomePageCollection", string.Empty));
                JObject json = new JObject();
                json.Add("pk_collection", StaticVariable.pk_collection);
                // The customer key is read from local storage on every load and sent as stored, so
                // the server returns this customer's basket count and sum along with the layout.
                json.Add("pk_customer", Function.File.ReadFromFile(VariableFile.Pk_customer));
                var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                var response = await StaticVariable.client.PostAsync(uri, content);
                HttpContent responseContent = response.Content;
                var responseString = await responseContent.ReadAsStringAsync();

                if (response.StatusCode == HttpStatusCode.OK)
                {
                    JObject json_input = JObject.Parse(responseString);
                    // The count arrives as a double. The badge below uses its ToString, so a count
                    // of 3 shows as "3".
                    StaticVariable.Information.Count_sales_factor = json_input.Value<double>("count_sales_factor");
                    StaticVariable.Information.Is_active = json_input.Value<Boolean>("is_active");
                    StaticVariable.Information.Is_register = json_input.Value<Boolean>("is_register");
                    StaticVariable.Information.Mobile = json_input.Value<string>("mobile");
                    StaticVariable.Information.NameFamily_customer = json_input.Value<string>("nameFamily_customer");
                    StaticVariable.Information.Sum_sales_factor = json_input.Value<double>("sum_sales_factor");
                    count_order = json_input.Value<double>("count_sales_factor").ToString();
                    JArray list_json_header = json_input.Value<JArray>("list_page_home_collection");
                    // A new collection replaces the old one, so a rebuild after a retry does not
                    // add the sections twice.
                    StaticVariable.Information.list_page_home_collection = new ObservableCollection<Page_home_collection>();
                    foreach (var row_json in list_json_header)
                    {
                        Page_home_collection row_add = new Page_home_collection();
                        row_add.Capacity = row_json.Value<int>("capacity");
                        row_add.Type_desing = row_json.Value<int>("type_desing");
                        row_add.Type_view = row_json.Value<int>("type_view");
                        row_add.Pkey = row_json.Value<int>("pkey");
                        row_add.Width = row_json.Value<int>("width");
                        row_add.Height = row_json.Value<int>("height");
                        row_add.List_page_home_object_detail = new ObservableCollection<Page_home_object_detail>();
                        JArray list_json_detail = row_json.Value<JArray>("list_page_home_object_detail");
                        foreach (var row_json_page_home_collection_detail in list_json_detail)
                        {
                            // Pkey_pk_header joins the item key and then the section key, so item
                            // 15 in section 4 gives "15,4". ImageButton_slide_Clicked splits it in
                            // that order, which is the reverse of the pair stored on grid tiles.
                            row_add.List_page_home_object_detail.Add(new Page_home_object_detail
                            {
                                Address_pic = row_json_page_home_collection_detail.Value<string>("address_pic"),
                                Capacity = row_json_page_home_collection_detail.Value<int>("capacity"),
                                Heghit = row_json_page_home_collection_detail.Value<int>("heghit"),
                                Name_item_desing = row_json_page_home_collection_detail.Value<string>("name_item_desing"),
                                Pk_set = row_json_page_home_collection_detail.Value<int>("pk_set"),
                                Sales_discount_percent = row_json_page_home_collection_detail.Value<int>("sales_discount_percent"),
                                Sales_price1_format = row_json_page_home_collection_detail.Value<string>("sales_price1_format"),
                                Sales_price2_format = row_json_page_home_collection_detail.Value<string>("sales_price2_format"),
                                Width = row_json_page_home_collection_detail.Value<int>("width"),
                                Pkey = row_json_page_home_collection_detail.Value<int>("pkey"),
                                Pkey_pk_header = row_json_page_home_collection_detail.Value<int>("pkey").ToString() + "," + row_json.Value<int>("pkey").ToString(),
                                Type_view = row_json_page_home_collection_detail.Value<int>("type_view"),
                                Comment_complimentary = row_json_page_home_collection_detail.Value<string>("comment_complimentary"),
                                Has_complimentary = row_json_page_home_collection_detail.Value<Boolean>("has_complimentary"),
                            });
                        }
                        StaticVariable.Information.list_page_home_collection.Add(row_add);
                    }
                    Grid grid = new Grid() { VerticalOptions = LayoutOptions.StartAndExpand, HorizontalOptions = LayoutOptions.StartAndExpand };
                    int index_row = 0;
                    foreach (Page_home_collection row_page_home in StaticVariable.Information.list_page_home_collection)
                    {
                        // Each section gets an Auto-height row, and index_row places its view
                        // there. A Type_desing outside 0 to 4 adds no view, but the row is still
                        // added and index_row still advances.
                        grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(0, GridUnitType.Auto) });
                        switch (row_page_home.Type_desing)
                        {
                            //slide
                            case 0:
                                grid.Children.Add(Create_slide(row_page_home.List_page_home_object_detail), 0, index_row);
                                break;
                            //grid
                            case 1:
                                grid.Children.Add(Create_colletion_group(row_page_home.Pkey, row_page_home.List_page_home_object_detail.ToList(), row_page_home.Type_view, true, 0, row_page_home.Width), 0, index_row);
                                break;
                            //product
                            case 2:
                                // The strip height comes from the first item's Heghit. A section
                                // with no items throws at this index, and the outer catch handles
                                // it.
                                grid.Children.Add(Create_colletion_group(row_page_home.Pkey, row_page_home.List_page_home_object_detail.ToList(), row_page_home.Type_view, false, row_page_home.List_page_home_object_detail[0].Heghit, row_page_home.Width), 0, index_row);
                                break;
                            //picture
                            case 3:
                                // A picture section uses only its first item. An empty list makes
                                // First throw into the catch below.
                                Page_home_object_detail row_detail = row_page_home.List_page_home_object_detail.First();
                                grid.Children.Add(Create_picture(row_detail.Address_pic, row_detail.Heghit), 0, index_row);
                                break;
                            //special product
                            case 4:
                                grid.Children.Add(Create_group_special(row_page_home.List_page_home_object_detail.ToList()), 0, index_row);
                                break;
                        }
                        index_row++;
                    }
                    // The grid is attached only on an OK answer. On the other paths the returned
                    // ScrollView stays empty.
                    scrollView.Content = grid;
                    await loadingDialog.DismissAsync();
                }
                else
                {
                    await loadingDialog.DismissAsync();
                    JObject obj = JObject.Parse(responseString);
                    await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));
                }

                // The request objects are disposed only when no exception was thrown; on the catch
                // path these lines are skipped.
                content.Dispose();
                response.Dispose();
                responseContent.Dispose();
            }
            catch (Exception e)
            {
                await loadingDialog.DismissAsync();
                PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
                // _typeConnect is armed only when Message_try_catchAsync returns true, so only
                // then does closing a no-connection alert rebuild the tabs.
                if (await Function.Popup.Message_try_catchAsync(e))
                {
                    _typeConnect = TypeConnect.Received;
                }
            }
            return scrollView;
        }

        /// <summary>
        /// Builds a horizontal carousel whose height comes from the first slide. Each slide is an
        /// image button as wide as the screen, bound to a projection that carries only
        /// Pkey_pk_header and Address_pic. With more than one slide, a timer moves to the next
        /// slide every 10 seconds and wraps to the start; three slides go 0, 1, 2, 0. Returning
        /// true keeps the timer repeating.
        /// </summary>
        private CarouselView Create_slide(ObservableCollection<Page_home_object_detail> list_page_Home_Object_slide)
        {
            CarouselView carouselView_slide = new CarouselView()
            {
                ItemsLayout = (LinearItemsLayout)LinearItemsLayout.Horizontal,
                HeightRequest = list_page_Home_Object_slide[0].Heghit,

                ItemTemplate = new DataTemplate(() =>
                {
                    ImageButton imageButton_slide = new ImageButton()
                    {
                        BackgroundColor = Color.Transparent,
                        WidthRequest = StaticVariable.widthScreen,
                        HeightRequest = list_page_Home_Object_slide[0].Heghit,
                        MinimumWidthRequest = StaticVariable.widthScreen,
                        MinimumHeightRequest = list_page_Home_Object_slide[0].Heghit,
                        Aspect = Aspect.Fill,
                    };
                    imageButton_slide.SetBinding(ImageButton.CommandParameterProperty, "Pkey_pk_header");
                    imageButton_slide.SetBinding(ImageButton.SourceProperty, "Address_pic");
                    imageButton_slide.Clicked += ImageButton_slide_Clicked;
                    return imageButton_slide;
                })
            };

            carouselView_slide.ItemsSource = list_page_Home_Object_slide.Select(p => new { Pkey_pk_header = p.Pkey_pk_header, Address_pic = p.Address_pic }).ToList();
            int count_slide = list_page_Home_Object_slide.Count();
            if (count_slide > 1)
            {
                Device.StartTimer(TimeSpan.FromSeconds(10), () =>
                {
                    if (carouselView_slide.Position < count_slide - 1)
                    {
                        carouselView_slide.Position++;
                    }
                    else
                    {
                        carouselView_slide.Position = 0;
                    }
                    return true;
                });
            }
            return carouselView_slide;

        }

        /// <summary>
        /// Splits "pkey,pk_header" (item first, then section) and finds the tapped item. Type_view
        /// 0 does nothing, 1 opens a product list with Pk_set as the third argument, 2 opens that
        /// product's page, and 3 opens Name_item_desing in the browser as an address. None of these
        /// calls are awaited.
        /// </summary>
        private void ImageButton_slide_Clicked(object sender, EventArgs e)
        {
            string command_parameter = Convert.ToString(((ImageButton)sender).CommandParameter);
            string[] pk_input = command_parameter.Split(',');

            int pkey = Convert.ToInt32(pk_input[0]);
            int pk_header = Convert.ToInt32(pk_input[1]);

            Page_home_object_detail page_Home_Object_Detail = StaticVariable.Information.list_page_home_collection.FirstOrDefault(p => p.Pkey == pk_header).List_page_home_object_detail.FirstOrDefault(p => p.Pkey == pkey);

            switch (page_Home_Object_Detail.Type_view)
            {
                case 0:
                    break;
                case 1:
                    Navigation.PushAsync(new ListProductPage("محصولات", 0, page_Home_Object_Detail.Pk_set));
                    break;
                case 2:
                    Navigation.PushAsync(new ProductPage(page_Home_Object_Detail.Pk_set));
                    break;
                case 3:
                    Browser.OpenAsync(page_Home_Object_Detail.Name_item_desing);
                    break;
            }
        }

        /// <summary>
        /// A type_view of 2 gives a horizontal strip of cards. Any other value gives a
        /// right-to-left wrapping FlexLayout of image tiles sorted by Capacity. For a type_view
        /// other than 0, each tile is row.Width minus 2 wide, so 100 gives 98. Tiles with a
        /// non-empty name get a label under the picture.
        /// </summary>
        private View Create_colletion_group(int pk_header, List<Page_home_object_detail> list_page_Home_Object, int type_view, Boolean is_collection, int height_fix, int width_fix)
        {
            View view;
            switch (type_view)
            {
                //grid
                default:
                    int count_group = 0;
                    int width = width_fix;
                    if (type_view == 0)
                    {
                        // With type_view 0, width_fix is a column divisor, the section's width.
                        // For example, a 375 wide screen gives (375-15)/60 = 6, and each tile
                        // width is row.Width * 6.
                        count_group = (StaticVariable.widthScreen - 15) / width_fix;
                    }
                    StackLayout stackLayout_good = new StackLayout()
                    {
                        BackgroundColor = Color.Transparent,
                        Padding = 2.5,
                        Orientation = StackOrientation.Vertical,
                    };
                    FlexLayout flexLayout = new FlexLayout()
                    {
                        FlowDirection = FlowDirection.RightToLeft,
                        Wrap = FlexWrap.Wrap,
                        JustifyContent = FlexJustify.Start,
                        AlignItems = FlexAlignItems.Start,
                        BackgroundColor = Color.Transparent,
                        AlignContent = FlexAlignContent.Start,
                        HorizontalOptions = LayoutOptions.StartAndExpand,
                        VerticalOptions = LayoutOptions.Start,
                        Direction = FlexDirection.Row
                    };
                    // The tiles are ordered by Capacity, lowest first, and because the layout
                    // flows right to left, the first tile sits at the right edge.
                    foreach (Page_home_object_detail row in list_page_Home_Object.OrderBy(p => p.Capacity).ToList())
                    {
                        if (type_view == 0)
                        {
                            width = row.Width * count_group;
                        }
                        else
                        {
                            width = (row.Width - 2);
                        }
                        StackLayout stackLayout_row = new StackLayout()
                        {
                            Orientation = StackOrientation.Vertical,
                        };
                        // The CommandParameter is the "pk_header,pk_set" pair that
                        // ImageButton_group_product_ClickedAsync splits. The picture address is
                        // turned into a Uri here, at build time.
                        ImageButton imageButton_group = new ImageButton()
                        {
                            WidthRequest = width,
                            HeightRequest = row.Heghit,
                            MinimumWidthRequest = width,
                            MinimumHeightRequest = row.Heghit,
                            Aspect = Aspect.Fill,
                            BackgroundColor = Color.Transparent,
                            Source = new Uri(row.Address_pic),
                            Margin = 2,
                            CommandParameter = pk_header.ToString() + "," + row.Pk_set.ToString()
                        };
                        stackLayout_row.Children.Add(imageButton_group);
                        if (!string.IsNullOrEmpty(row.Name_item_desing))
                        {
                            Label lbl_name = new Label()
                            {
                                Style = ((Style)Xamarin.Forms.Application.Current.Resources["style_lbl_name"]),
                                Margin = 2.5,
                                Text = row.Name_item_desing
                            };
                            stackLayout_row.Children.Add(lbl_name);
                        }
                        // Only sections built with is_collection false react to taps. Tiles from
                        // Type_desing 1 sections only display.
                        if (!is_collection)
                        {
                            imageButton_group.Clicked += ImageButton_group_product_ClickedAsync;
                        }
                        flexLayout.Children.Add(stackLayout_row);
                    }
                    stackLayout_good.Children.Add(flexLayout);
                    view = stackLayout_good;
                    break;
                //product
                case 2:
                    // The first item decides the card layout for the whole strip. If it has a
                    // name, 30 units are set aside for the name row. A height_fix of 200 gives a
                    // 170 picture row and a 30 name row; without a name, the picture row is 200
                    // and the name row is 0.
                    int height_pic = height_fix;
                    int height_name_product = 0;
                    if (!string.IsNullOrEmpty(list_page_Home_Object[0].Name_item_desing))
                    {
                        height_name_product = 30;
                        height_pic -= 30;
                    }
                    CollectionView collectionView_group_product = new CollectionView() { HeightRequest = height_fix, SelectionMode = SelectionMode.Single, ItemsLayout = LinearItemsLayout.Horizontal };
                    collectionView_group_product.ItemTemplate = new DataTemplate(() =>
                    {
                        Grid grid = new Grid() { Padding = new Thickness(5, 0), };
                        // width_fix sets each card's width, and height_fix sets both the card and
                        // the strip height.
                        Frame frame = new Frame() { CornerRadius = 5, BackgroundColor = Color.White, HeightRequest = height_fix, WidthRequest = width_fix, Padding = 0 };
                        Grid grid_inside = new Grid();
                        grid_inside.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(height_pic, GridUnitType.Absolute) });
                        grid_inside.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(height_name_product, GridUnitType.Absolute) });

                        Image image_pic = new Image() { HeightRequest = height_pic - 5, Margin = 2.5, Style = ((Style)Xamarin.Forms.Application.Current.Resources["style_image"]) };
                        image_pic.SetBinding(Image.SourceProperty, "Address_pic");

                        Label lbl_product_name = new Label() { Style = ((Style)Xamarin.Forms.Application.Current.Resources["style_lbl_name_by_background"]), FontSize = 12 };
                        lbl_product_name.SetBinding(Label.TextProperty, "Name_item_desing");

                        grid_inside.Children.Add(image_pic, 0, 0);
                        grid_inside.Children.Add(lbl_product_name, 0, 1);
                        frame.Content = grid_inside;
                        grid.Children.Add(frame);
                        return grid;
                    });
                    collectionView_group_product.ItemsSource = list_page_Home_Object;
                    // Taps on these cards go to CollectionView_collection_group_SelectionChanged.
                    collectionView_group_product.SelectionChanged += CollectionView_collection_group_SelectionChanged;
                    view = collectionView_group_product;
                    break;
            }
            return view;
        }

        /// <summary>
        /// A single image at the section's height, loaded from the item's picture address.
        /// </summary>
        private Image Create_picture(string address_pic, int height)
        {
            Image image_pic = new Image()
            {
                HeightRequest = height,
                Source = new Uri(address_pic),
                HorizontalOptions = LayoutOptions.StartAndExpand
            };
            return image_pic;
        }

        /// <summary>
        /// Builds a strip of fixed cards 170 wide and 260 high. Inside, the rows are 150 for the
        /// picture, 70 for the name and 30 for the prices, 250 in all. The complimentary badge and
        /// discount tag overlay the picture, and their visibility is bound to Has_complimentary and
        /// Has_percent.
        /// </summary>
        private CollectionView Create_group_special(List<Page_home_object_detail> list_page_Home_Object)
        {
            CollectionView collectionView_group_product = new CollectionView() { HeightRequest = 260, SelectionMode = SelectionMode.Single, ItemsLayout = LinearItemsLayout.Horizontal };
            collectionView_group_product.ItemTemplate = new DataTemplate(() =>
            {
                Grid grid = new Grid() { Padding = new Thickness(5, 0), };
                Frame frame = new Frame() { CornerRadius = 5, BackgroundColor = Color.White, HeightRequest = 260, WidthRequest = 170, Padding = 0 };
                Grid grid_inside = new Grid();
                grid_inside.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(150, GridUnitType.Absolute) });
                grid_inside.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(70, GridUnitType.Absolute) });
                grid_inside.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(30, GridUnitType.Absolute) });

                Image image_pic = new Image() { HeightRequest = 145, Margin = 2.5, Style = (Style)Xamarin.Forms.Application.Current.Resources["style_image"] };
                image_pic.SetBinding(Image.SourceProperty, "Address_pic");

                //گزینه تشویقی
                Image image_eshantion = new Image() { Style = (Style)Xamarin.Forms.Application.Current.Resources["style_image_eshantion"] };
                image_eshantion.SetBinding(IsVisibleProperty, "Has_complimentary");
                Label lbl_eshantion = new Label() { Style = (Style)Xamarin.Forms.Application.Current.Resources["style_lbl_eshantion"] };
                lbl_eshantion.SetBinding(Label.TextProperty, "Comment_complimentary");
                lbl_eshantion.SetBinding(IsVisibleProperty, "Has_complimentary");

                //تخفیف
                Image image_tag = new Image() { Style = (Style)Xamarin.Forms.Application.Current.Resources["style_image_tag"] };
                image_tag.SetBinding(IsVisibleProperty, "Has_percent");
                Label lbl_tag = new Label() { Style = (Style)Xamarin.Forms.Application.Current.Resources["style_lbl_tag"] };
                lbl_tag.SetBinding(Label.TextProperty, "Sales_discount_percent_format");
                lbl_tag.SetBinding(IsVisibleProperty, "Has_percent");

                Label lbl_product_name = new Label() { Style = (Style)Xamarin.Forms.Application.Current.Resources["style_lbl_name"], Margin = 2.5 };
                lbl_product_name.SetBinding(Label.TextProperty, "Name_item_desing");

                //قیمت بدون تخفیف
                Label lbl_product_price1 = new Label() { Style = (Style)Xamarin.Forms.Application.Current.Resources["style_lbl_number_red_Strikethrough"], HorizontalOptions = LayoutOptions.End, Margin = 2.5, WidthRequest = 80 };
                lbl_product_price1.SetBinding(Label.TextProperty, "Sales_price1_format");

                //قیمت با تخفیف
                Label lbl_product_price2 = new Label() { Style = (Style)Xamarin.Forms.Application.Current.Resources["style_lbl_number_green"], HorizontalOptions = LayoutOptions.Start, Margin = 2.5, WidthRequest = 80 };
                lbl_product_price2.SetBinding(Label.TextProperty, "Sales_price2_format");

                // All five views in row 0 share one cell and are drawn in the order they are
                // added, so the badges appear on top of the picture.
                grid_inside.Children.Add(image_pic, 0, 0);
                grid_inside.Children.Add(image_eshantion, 0, 0);
                grid_inside.Children.Add(lbl_eshantion, 0, 0);
                grid_inside.Children.Add(image_tag, 0, 0);
                grid_inside.Children.Add(lbl_tag, 0, 0);
                grid_inside.Children.Add(lbl_product_name, 0, 1);
                // Both prices share the last row: the struck-through first price is aligned to the
                // end and the second price to the start.
                grid_inside.Children.Add(lbl_product_price1, 0, 2);
                grid_inside.Children.Add(lbl_product_price2, 0, 2);
                frame.Content = grid_inside;
                grid.Children.Add(frame);
                return grid;
            });
            collectionView_group_product.ItemsSource = list_page_Home_Object;
            // Tapping a card opens that product's page through
            // CollectionView_product_SelectionChangedAsync.
            collectionView_group_product.SelectionChanged += CollectionView_product_SelectionChangedAsync;
            return collectionView_group_product;
        }

        /// <summary>
        /// The ListView is created once as a field and this runs on every build, so the handler is
        /// taken off before it is attached and stays subscribed once.
        /// </summary>
        private View CreateListGroup()
        {
            _listView_group.ItemSelected -= ListView_group_ItemSelected;
            _listView_group.ItemSelected += ListView_group_ItemSelected;
            _listView_group.ItemTemplate = new DataTemplate(typeof(CustomCell_group));
            return _listView_group;
        }

        /// <summary>
        /// Downloads the group tree only while StaticVariable.list_group_product is empty, then
        /// keeps it there for later calls. Each call filters the list by _pk_parent, then sets the
        /// title and the search or back icon for the level. A non-OK answer leaves the list empty,
        /// so the next call sends the request again.
        /// </summary>
        async private Task FillListGroupAsync()
        {
            try
            {
                if (StaticVariable.list_group_product.Count() == 0)
                {
                    Uri uri = new Uri(string.Format(StaticVariable.AddressApi + "ProductGroup", string.Empty));
                    JObject json = new JObject();
                    json.Add("Pkey", StaticVariable.pk_collection_parent);

                    var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                    var response = await StaticVariable.client.PostAsync(uri, content);
                    HttpContent responseContent = response.Content;
                    var responseString = await responseContent.ReadAsStringAsync();

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        JArray list_json = JArray.Parse(responseString);
                        foreach (JObject obj in list_json)
                        {
                            StaticVariable.list_group_product.Add(new GroupProduct
                            {
                                Name_group = obj.Value<string>("name_group"),
                                Pkey = obj.Value<int>("pkey"),
                                Not_has_next_level = obj.Value<Boolean>("not_has_next_level"),
                                Pk_parent = obj.Value<int>("pk_parent"),
                                Address_picture = obj.Value<string>("address_picture"),
                            });
                        }
                    }
                    else
                    {
                        JObject obj = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));
                    }

                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();
                }

                // Only the direct children of the current level are shown; with _pk_parent 0, that
                // is every group whose Pk_parent is 0.
                _listView_group.ItemsSource = StaticVariable.list_group_product.Where(p => p.Pk_parent == _pk_parent).ToList();
                if (_pk_parent == 0)
                {
                    _is_show_search = false;
                    btn_search.IconImageSource = "search_icon.png";
                    Title = "لیست گروه های اصلی";
                }
                else
                {
                    _is_show_search = true;
                    btn_search.IconImageSource = "back_icon.png";
                    // The parent group is looked up only to put its name in the title.
                    GroupProduct row_parent = StaticVariable.list_group_product.Where(p => p.Pkey == _pk_parent).SingleOrDefault();
                    Title = "لیست زیرگروه های " + row_parent.Name_group;
                }

            }
            catch (Exception e)
            {
                PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;
                await Function.Popup.Message_try_catchAsync(e);
            }
        }

        /// <summary>
        /// Lays out the basket in three rows: the total header at its natural height, the line list
        /// filling the remaining space, and the complete-order button at the bottom.
        /// </summary>
        private View CreateListOrder()
        {

            Grid grid = new Grid();
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Star) });
            grid.RowDefinitions.Add(new RowDefinition() { Height = new GridLength(1, GridUnitType.Auto) });

            Grid grid_info_sefaresh = new Grid()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["style_Grid_info_sefaresh"]
            };
            //جمع سفارش‌ها
            StackLayout stackLayout_sum = new StackLayout()
            {
                Orientation = StackOrientation.Horizontal,
                Padding = new Thickness(5, 0),
                HorizontalOptions = LayoutOptions.Center,
            };
            Label lbl_sum = new Label()
            {
                Style = (Style)Xamarin.Forms.Application.Current.Resources["style_lbl_number_trolly"],
                Text = "مبلغ کل: "
            };
            stackLayout_sum.Children.Add(lbl_sum);
            // The total label is the shared _lbl_sum_order field, so later basket loads and
            // deletes update this text.
            stackLayout_sum.Children.Add(_lbl_sum_order);
            grid_info_sefaresh.Children.Add(stackLayout_sum, 0, 0);

           
            //لیست خرید مشتری
            _listView_order.ItemTemplate = new DataTemplate(() => { return new CustomCell_order(this); });

            // The button is the only way into checkout; its click is handled by
            // Btn_complete_order_Clicked.
            Button btn_couplate_order = new Button { Text = "تکمیل سفارش" };
            btn_couplate_order.Style= (Style)Xamarin.Forms.Application.Current.Resources["style_button"];
            btn_couplate_order.CornerRadius = 0;
            btn_couplate_order.Clicked += Btn_complete_order_Clicked;

            //add
            grid.Children.Add(grid_info_sefaresh, 0, 0);
            grid.Children.Add(_listView_order, 0, 1);
            grid.Children.Add(btn_couplate_order, 0, 2);
            return grid;
        }

        /// <summary>
        /// Posts the collection key and customer key, then rebuilds the basket from the answer.
        /// Child items are read only for lines with Has_basket or Has_production. The shared count
        /// and total are then recomputed from the lines: two lines with sum_price 120000 and 30000
        /// give a count of 2 and a total of 150000, shown through SeparatorOfFigures.
        /// </summary>
        async private Task FillListOrderAsync()
        {
            try
            {
                Uri uri = new Uri(string.Format(StaticVariable.AddressApi + "SalesFactorDetailOrder", string.Empty));
                JObject json = new JObject();
                json.Add("Pkey", StaticVariable.pk_collection);
                json.Add("Pkey2", Function.File.ReadFromFile(VariableFile.Pk_customer));

                var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                var response = await StaticVariable.client.PostAsync(uri, content);
                HttpContent responseContent = response.Content;
                var responseString = await responseContent.ReadAsStringAsync();
                if (response.StatusCode == HttpStatusCode.OK)
                {
                    JArray list_json = JArray.Parse(responseString);

                    // The list is cleared only after the response has parsed, so a parse failure
                    // leaves the previous lines in place.
                    _list_sales_factor_detail.Clear();

                    foreach (JObject obj in list_json)
                    {
                        SalesFactorDetail row_sales_factor_detail = new SalesFactorDetail();
                        row_sales_factor_detail.Pkey = obj.Value<int>("pkey");
                        row_sales_factor_detail.Pk_product = obj.Value<int>("pk_product");
                        row_sales_factor_detail.Has_basket = obj.Value<Boolean>("has_basket");
                        row_sales_factor_detail.Has_production = obj.Value<Boolean>("has_production");
                        row_sales_factor_detail.Is_complimentary = obj.Value<Boolean>("is_complimentary");
                        row_sales_factor_detail.Pk_parent_complimentary = obj.Value<int>("pk_parent_complimentary");
                        row_sales_factor_detail.Name_product = obj.Value<string>("name_product");
                        row_sales_factor_detail.Sales_amount = obj.Value<double>("sales_amount");
                        row_sales_factor_detail.Sales_price1 = obj.Value<double>("sales_price1");
                        row_sales_factor_detail.Sales_price2 = obj.Value<double>("sales_price2");
                        row_sales_factor_detail.Sum_price = obj.Value<double>("sum_price");
                        row_sales_factor_detail.List_sales_factor_detail_child = new List<SalesFactorDetailChildOutput>();
                        if (row_sales_factor_detail.Has_basket || row_sales_factor_detail.Has_production)
                        {
                            JArray list_json_child = obj.Value<JArray>("list_sales_factor_detail_child");
                            foreach (JObject obj_child in list_json_child)
                            {
                                row_sales_factor_detail.List_sales_factor_detail_child.Add(new SalesFactorDetailChildOutput
                                {
                                    Name_product_basket_child = obj_child.Value<string>("name_product_basket_child"),
                                    Name_product_child = obj_child.Value<string>("name_product_child"),
                                    Sales_amount_child = obj_child.Value<double>("sales_amount_child"),
                                });
                            }

                        }

                        _list_sales_factor_detail.Add(row_sales_factor_detail);
                    }
                    // The ListView gets a snapshot of the lines, not the ObservableCollection
                    // itself.
                    _listView_order.ItemsSource = _list_sales_factor_detail.ToList();

                    // Complimentary lines count as lines too, since each arrives as its own row.
                    StaticVariable.Information.Count_sales_factor = _list_sales_factor_detail.Count();
                    count_order = StaticVariable.Information.Count_sales_factor.ToString();
                    StaticVariable.Information.Sum_sales_factor = _list_sales_factor_detail.Sum(p => p.Sum_price);
                    _lbl_sum_order.Text = StringFormat.SeparatorOfFigures(StaticVariable.Information.Sum_sales_factor.ToString());
                }
                else
                {
                    JObject obj = JObject.Parse(responseString);
                    await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));
                }

                content.Dispose();
                response.Dispose();
                responseContent.Dispose();
            }
            catch (Exception e)
            {
                PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                await Function.Popup.Message_try_catchAsync(e);
            }
        }
       

        /// <summary>
        /// Finds the basket line by its key and opens the page of its product, using Pk_product.
        /// The Navigation call is not awaited.
        /// </summary>
        public void UpdateRowOrder(int pk_update)
        {  
            SalesFactorDetail row_update = _list_sales_factor_detail.Where(p => p.Pkey == pk_update).SingleOrDefault();
            Navigation.PushAsync(new ProductPage(row_update.Pk_product));
        }

        /// <summary>
        /// The first of two delete steps. It stores the key in _pk_delete and shows a question
        /// popup that names the product. Its Disappearing handler starts DeleteRowOrderAsync only
        /// if the customer confirmed.
        /// </summary>
        async public void DeleteRowOrderQustionAsync(int pk_delete_input)
        {
            _pk_delete = pk_delete_input;
            SalesFactorDetail row_delete = _list_sales_factor_detail.SingleOrDefault(p => p.Pkey == _pk_delete);
            PageAlert pageAlert = new PageAlert(" آیا از حذف سفارش " + row_delete.Name_product + " اطمینان داردید؟", TypeAlert.Question);
            pageAlert.Disappearing += PageAlert_qustion_delete_row_order_Disappearing;
            await PopupNavigation.Instance.PushAsync(pageAlert);
        }
        /// <summary>
        /// Sends only _pk_delete to SalesFactorDetailDelete. On OK it updates the local list, badge
        /// and total without reloading the basket. The using block disposes the loading dialog
        /// after the try and catch, on every path.
        /// </summary>
        async private void DeleteRowOrderAsync()
        {
            using (IMaterialModalPage loadingDialog = await Function.Popup.Loading_dialogAsync(TypeloadingDialog.Delete))
            {
                try
                {
                    Uri uri = new Uri(string.Format(StaticVariable.AddressApi + "SalesFactorDetailDelete", string.Empty));
                    JObject json = new JObject();
                    json.Add("Pkey", _pk_delete);
                    var content = new StringContent(JsonConvert.SerializeObject(json), Encoding.UTF8, "application/json");
                    var response = await StaticVariable.client.PostAsync(uri, content);
                    HttpContent responseContent = response.Content;
                    var responseString = await responseContent.ReadAsStringAsync();

                    if (response.StatusCode == HttpStatusCode.OK)
                    {
                        // Complimentary lines attached to the deleted line are removed locally
                        // along with it, and Count_sales_factor is lowered by them too. The sum
                        // drops only by the parent's price.
                        SalesFactorDetail row_delete = _list_sales_factor_detail.SingleOrDefault(p => p.Pkey == _pk_delete);
                        //حذف سطرهای جایزه سفارش
                        List<SalesFactorDetail> list_delete_complimentary = _list_sales_factor_detail.Where(p => p.Pk_parent_complimentary == _pk_delete).ToList();
                        _list_sales_factor_detail.Remove(row_delete);
                        foreach (var row_delete_complimentary in list_delete_complimentary)
                        {
                            _list_sales_factor_detail.Remove(row_delete_complimentary);
                        }

                        _listView_order.ItemsSource = _list_sales_factor_detail.ToList(); 
                        StaticVariable.Information.Count_sales_factor -= 1 + list_delete_complimentary.Count;
                        StaticVariable.Information.Sum_sales_factor -= row_delete.Sum_price;
                        count_order=StaticVariable.Information.Count_sales_factor.ToString();
                        // The badge and total label are refreshed from the shared values, so the
                        // home badge stays in step with the basket.
                        _lbl_sum_order.Text = StringFormat.SeparatorOfFigures(StaticVariable.Information.Sum_sales_factor.ToString());
                        await loadingDialog.DismissAsync();
                    }
                    else
                    {
                        await loadingDialog.DismissAsync();
                        JObject obj = JObject.Parse(responseString);
                        await PopupNavigation.Instance.PushAsync(new PageAlert(obj.Value<string>("Message"), TypeAlert.Warning));
                    }

                    content.Dispose();
                    response.Dispose();
                    responseContent.Dispose();
                }
                catch (Exception e)
                {
                    await loadingDialog.DismissAsync();
                    PageAlertNoConnection pageAlertNoConnection = new PageAlertNoConnection();
                    pageAlertNoConnection.Disappearing += PageAlertNoConnection_Disappearing;

                    new PageAlertNoConnection();
                    await Function.Popup.Message_try_catchAsync(e);
                }
            }
        }
    }
}

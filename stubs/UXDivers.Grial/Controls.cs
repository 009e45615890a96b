// Stand-in for UXDivers.Grial (not served): the controls this app's XAML uses. Layout and items are
// real (items made from their template, tabs that switch, grids of rows); looks are the renderer's part.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    /// <summary>A card: a grid with rounded corners and a shadow.</summary>
    public class CardView : Grid
    {
        /// <summary>
        /// CornerRadius and HasShadow are only stored, so the card draws as a plain grid with
        /// square corners and no shadow, unlike Grial's CardView.
        /// </summary>
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(CardView), 0.0);
        public static readonly BindableProperty HasShadowProperty = BindableProperty.Create(nameof(HasShadow), typeof(bool), typeof(CardView), false);

        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
        public bool HasShadow { get => (bool)GetValue(HasShadowProperty); set => SetValue(HasShadowProperty, value); }
    }

    /// <summary>A small count or tag in a bubble.</summary>
    public class Badge : Label { }

    /// <summary>The backdrop under a navigation bar.</summary>
    public class GrialNavigationBar : BoxView
    {
        /// <summary>
        /// These three are only stored, so the bar stays a plain BoxView sized and colored by its
        /// own properties. Grial's bar takes the navigation bar's background and extends past its
        /// height.
        /// </summary>
        public static readonly BindableProperty UseNavigationPageBarBackgroundColorProperty = BindableProperty.Create(nameof(UseNavigationPageBarBackgroundColor), typeof(bool), typeof(GrialNavigationBar), false);
        public static readonly BindableProperty UseNavigationPageBarBackgroundGradientProperty = BindableProperty.Create(nameof(UseNavigationPageBarBackgroundGradient), typeof(bool), typeof(GrialNavigationBar), false);
        public static readonly BindableProperty HeightRequestBeyondNativeBarProperty = BindableProperty.Create(nameof(HeightRequestBeyondNativeBar), typeof(double), typeof(GrialNavigationBar), 0.0);

        public bool UseNavigationPageBarBackgroundColor { get => (bool)GetValue(UseNavigationPageBarBackgroundColorProperty); set => SetValue(UseNavigationPageBarBackgroundColorProperty, value); }
        public bool UseNavigationPageBarBackgroundGradient { get => (bool)GetValue(UseNavigationPageBarBackgroundGradientProperty); set => SetValue(UseNavigationPageBarBackgroundGradientProperty, value); }
        public double HeightRequestBeyondNativeBar { get => (double)GetValue(HeightRequestBeyondNativeBarProperty); set => SetValue(HeightRequestBeyondNativeBarProperty, value); }
    }

    /// <summary>
    /// Makes one view per item of ItemsSource from ItemTemplate, with the item as its context; where
    /// there is an ItemClickCommand, a tap on an item runs it with the item.
    /// </summary>
    internal class ItemViews
    {
        private readonly Layout<View> _layout;
        private readonly Action<View, int> _place;
        private INotifyCollectionChanged _observed;

        public ItemViews(Layout<View> layout, Action<View, int> place)
        {
            _layout = layout;
            _place = place;
        }

        public IEnumerable ItemsSource { get; private set; }
        public DataTemplate ItemTemplate { get; set; }
        public Func<ICommand> Command { get; set; }

        public void SetItems(IEnumerable items)
        {
            if (_observed != null) _observed.CollectionChanged -= OnChanged;
            ItemsSource = items;
            _observed = items as INotifyCollectionChanged;
            if (_observed != null) _observed.CollectionChanged += OnChanged;
            Build();
        }

        private void OnChanged(object sender, NotifyCollectionChangedEventArgs e) => Build();

        public void Build()
        {
            _layout.Children.Clear();
            if (ItemsSource == null || ItemTemplate == null) return;
            var index = 0;
            foreach (var item in ItemsSource.Cast<object>().ToList())
            {
                var template = ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, _layout) : ItemTemplate;
                var view = (View)template.CreateContent();
                view.BindingContext = item;
                var command = Command?.Invoke();
                if (command != null)
                {
                    var tap = new TapGestureRecognizer();
                    tap.Tapped += (s, e) =>
                    {
                        if (command.CanExecute(item)) command.Execute(item);
                    };
                    view.GestureRecognizers.Add(tap);
                }
                _place(view, index++);
                _layout.Children.Add(view);
            }
        }
    }

    /// <summary>Items laid out in ColumnCount columns.</summary>
    public class GridView : Grid
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(GridView), null,
            propertyChanged: (b, o, n) => ((GridView)b)._items.SetItems((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(GridView), null,
            propertyChanged: (b, o, n) => { ((GridView)b)._items.ItemTemplate = (DataTemplate)n; ((GridView)b)._items.Build(); });
        public static readonly BindableProperty ItemClickCommandProperty = BindableProperty.Create(nameof(ItemClickCommand), typeof(ICommand), typeof(GridView), null,
            propertyChanged: (b, o, n) => ((GridView)b)._items.Build());
        public static readonly BindableProperty ColumnCountProperty = BindableProperty.Create(nameof(ColumnCount), typeof(int), typeof(GridView), 1,
            propertyChanged: (b, o, n) => ((GridView)b)._items.Build());
        /// <summary>
        /// ItemHeight and ItemHeightAuto are only stored, so rows get no set height here. Grial's
        /// GridView sizes its rows by them.
        /// </summary>
        public static readonly BindableProperty ItemHeightProperty = BindableProperty.Create(nameof(ItemHeight), typeof(double), typeof(GridView), -1.0);
        public static readonly BindableProperty ItemHeightAutoProperty = BindableProperty.Create(nameof(ItemHeightAuto), typeof(bool), typeof(GridView), false);

        private readonly ItemViews _items;

        public GridView()
        {
            _items = new ItemViews(this, (view, index) =>
            {
                SetRow(view, index / Math.Max(1, ColumnCount));
                SetColumn(view, index % Math.Max(1, ColumnCount));
            }) { Command = () => ItemClickCommand };
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ICommand ItemClickCommand { get => (ICommand)GetValue(ItemClickCommandProperty); set => SetValue(ItemClickCommandProperty, value); }
        public int ColumnCount { get => (int)GetValue(ColumnCountProperty); set => SetValue(ColumnCountProperty, value); }
        public double ItemHeight { get => (double)GetValue(ItemHeightProperty); set => SetValue(ItemHeightProperty, value); }
        public bool ItemHeightAuto { get => (bool)GetValue(ItemHeightAutoProperty); set => SetValue(ItemHeightAutoProperty, value); }
    }

    /// <summary>Items one after another, vertically or horizontally.</summary>
    public class Repeater : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(Repeater), null,
            propertyChanged: (b, o, n) => ((Repeater)b)._items.SetItems((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(Repeater), null,
            propertyChanged: (b, o, n) => { ((Repeater)b)._items.ItemTemplate = (DataTemplate)n; ((Repeater)b)._items.Build(); });
        public static readonly BindableProperty ItemClickCommandProperty = BindableProperty.Create(nameof(ItemClickCommand), typeof(ICommand), typeof(Repeater), null,
            propertyChanged: (b, o, n) => ((Repeater)b)._items.Build());
        public static readonly BindableProperty ItemSizeProperty = BindableProperty.Create(nameof(ItemSize), typeof(double), typeof(Repeater), -1.0);

        private readonly ItemViews _items;

        public Repeater()
        {
            _items = new ItemViews(this, (view, index) => { }) { Command = () => ItemClickCommand };
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
        public ICommand ItemClickCommand { get => (ICommand)GetValue(ItemClickCommandProperty); set => SetValue(ItemClickCommandProperty, value); }
        public double ItemSize { get => (double)GetValue(ItemSizeProperty); set => SetValue(ItemSizeProperty, value); }
    }

    /// <summary>Items one after another, wrapping to the next line where the width ends.</summary>
    public class WrapPanel : StackLayout
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(WrapPanel), null,
            propertyChanged: (b, o, n) => ((WrapPanel)b)._items.SetItems((IEnumerable)n));
        public static readonly BindableProperty ItemTemplateProperty = BindableProperty.Create(nameof(ItemTemplate), typeof(DataTemplate), typeof(WrapPanel), null,
            propertyChanged: (b, o, n) => { ((WrapPanel)b)._items.ItemTemplate = (DataTemplate)n; ((WrapPanel)b)._items.Build(); });

        private readonly ItemViews _items;

        public WrapPanel()
        {
            // The place callback does nothing, so the StackLayout stacks the item views one under
            // another and never wraps them. Grial's WrapPanel flows them onto a new line when the
            // width runs out.
            _items = new ItemViews(this, (view, index) => { });
        }

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public DataTemplate ItemTemplate { get => (DataTemplate)GetValue(ItemTemplateProperty); set => SetValue(ItemTemplateProperty, value); }
    }

    /// <summary>One tab: its strip text and icon, and the view it shows.</summary>
    [ContentProperty(nameof(Content))]
    public class TabItem : BindableObject
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(TabItem), null);
        public static readonly BindableProperty IconTextProperty = BindableProperty.Create(nameof(IconText), typeof(string), typeof(TabItem), null);

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public string IconText { get => (string)GetValue(IconTextProperty); set => SetValue(IconTextProperty, value); }
        public View Content { get; set; }
    }

    /// <summary>
    /// A strip of tabs over the selected tab's view; tapping a tab shows its view and runs
    /// TabSelectedCommand with the TabItem.
    /// </summary>
    [ContentProperty(nameof(TabItems))]
    public class TabControl : Grid
    {
        public static readonly BindableProperty TabSelectedCommandProperty = BindableProperty.Create(nameof(TabSelectedCommand), typeof(ICommand), typeof(TabControl), null);
        public static readonly BindableProperty TabStripBackgroundColorProperty = BindableProperty.Create(nameof(TabStripBackgroundColor), typeof(Color), typeof(TabControl), Color.Default,
            propertyChanged: (b, o, n) => ((TabControl)b)._strip.BackgroundColor = (Color)n);
        public static readonly BindableProperty SelectedIndexProperty = BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(TabControl), 0,
            propertyChanged: (b, o, n) => ((TabControl)b).ShowSelected());

        private readonly StackLayout _strip = new StackLayout { Orientation = StackOrientation.Horizontal };

        public TabControl()
        {
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Children.Add(_strip);
            var items = new ObservableCollection<TabItem>();
            items.CollectionChanged += (s, e) => Build();
            TabItems = items;
        }

        public IList<TabItem> TabItems { get; }
        public ICommand TabSelectedCommand { get => (ICommand)GetValue(TabSelectedCommandProperty); set => SetValue(TabSelectedCommandProperty, value); }
        public Color TabStripBackgroundColor { get => (Color)GetValue(TabStripBackgroundColorProperty); set => SetValue(TabStripBackgroundColorProperty, value); }
        public int SelectedIndex { get => (int)GetValue(SelectedIndexProperty); set => SetValue(SelectedIndexProperty, value); }

        private void Build()
        {
            _strip.Children.Clear();
            foreach (var view in Children.Where(c => c != _strip).ToList()) Children.Remove(view);
            foreach (var item in TabItems)
            {
                // The strip shows only Text. IconText is never drawn here, unlike Grial's
                // TabControl, which shows the icon with the tab text.
                var tab = new Label { Text = item.Text, HorizontalTextAlignment = TextAlignment.Center };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) => Select(item);
                tab.GestureRecognizers.Add(tap);
                _strip.Children.Add(tab);
                if (item.Content != null)
                {
                    SetRow(item.Content, 1);
                    Children.Add(item.Content);
                }
            }
            ShowSelected();
        }

        private void Select(TabItem item)
        {
            SelectedIndex = TabItems.IndexOf(item);
            if (TabSelectedCommand?.CanExecute(item) == true) TabSelectedCommand.Execute(item);
        }

        private void ShowSelected()
        {
            for (var i = 0; i < TabItems.Count; i++)
            {
                if (TabItems[i].Content != null) TabItems[i].Content.IsVisible = i == SelectedIndex;
                ((Label)_strip.Children[i]).FontAttributes = i == SelectedIndex ? FontAttributes.Bold : FontAttributes.None;
            }
        }
    }
}

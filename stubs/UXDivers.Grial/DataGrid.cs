// Stand-in for UXDivers.Grial (not served): the DataGrid, a list whose rows hold one cell per column,
// each made from the column's CellTemplate with the row's item as its context.
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    public enum GridSeparatorVisibility { None, Horizontal, Vertical, All }

    public enum DataGridSelectionMode { None, Single, Multiple }

    /// <summary>A column: its width and the template of its cells. A View, so that styles apply to it.</summary>
    public class DataGridColumn : View
    {
        public static readonly BindableProperty CellTemplateProperty = BindableProperty.Create(nameof(CellTemplate), typeof(DataTemplate), typeof(DataGridColumn), null);
        public static readonly BindableProperty ColumnWidthProperty = BindableProperty.Create(nameof(ColumnWidth), typeof(GridLength), typeof(DataGridColumn), GridLength.Star);
        public static readonly BindableProperty IsSortableProperty = BindableProperty.Create(nameof(IsSortable), typeof(bool), typeof(DataGridColumn), true);

        public DataTemplate CellTemplate { get => (DataTemplate)GetValue(CellTemplateProperty); set => SetValue(CellTemplateProperty, value); }
        public GridLength ColumnWidth { get => (GridLength)GetValue(ColumnWidthProperty); set => SetValue(ColumnWidthProperty, value); }
        public bool IsSortable { get => (bool)GetValue(IsSortableProperty); set => SetValue(IsSortableProperty, value); }
    }

    public class DataGrid : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty = BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(DataGrid), null,
            propertyChanged: (b, o, n) => ((DataGrid)b)._list.ItemsSource = (IEnumerable)n);
        public static readonly BindableProperty RowHeightProperty = BindableProperty.Create(nameof(RowHeight), typeof(int), typeof(DataGrid), 40,
            propertyChanged: (b, o, n) => ((DataGrid)b)._list.RowHeight = (int)n);
        public static readonly BindableProperty SelectionModeProperty = BindableProperty.Create(nameof(SelectionMode), typeof(DataGridSelectionMode), typeof(DataGrid), DataGridSelectionMode.None,
            propertyChanged: (b, o, n) => ((DataGrid)b)._list.SelectionMode = (DataGridSelectionMode)n == DataGridSelectionMode.None ? ListViewSelectionMode.None : ListViewSelectionMode.Single);
        public static readonly BindableProperty SelectedBackgroundColorProperty = BindableProperty.Create(nameof(SelectedBackgroundColor), typeof(Color), typeof(DataGrid), Color.Default);
        public static readonly BindableProperty HeaderRowBackgroundColorProperty = BindableProperty.Create(nameof(HeaderRowBackgroundColor), typeof(Color), typeof(DataGrid), Color.Default);
        public static readonly BindableProperty GridSeparatorVisibilityProperty = BindableProperty.Create(nameof(GridSeparatorVisibility), typeof(GridSeparatorVisibility), typeof(DataGrid), GridSeparatorVisibility.All);
        public static readonly BindableProperty HeaderSeparatorVisibilityProperty = BindableProperty.Create(nameof(HeaderSeparatorVisibility), typeof(GridSeparatorVisibility), typeof(DataGrid), GridSeparatorVisibility.All);
        public static readonly BindableProperty HeaderRowSeparatorColorProperty = BindableProperty.Create(nameof(HeaderRowSeparatorColor), typeof(Color), typeof(DataGrid), Color.Default);
        public static readonly BindableProperty HeaderColumnSeparatorColorProperty = BindableProperty.Create(nameof(HeaderColumnSeparatorColor), typeof(Color), typeof(DataGrid), Color.Default);
        public static readonly BindableProperty HeaderRowHeightProperty = BindableProperty.Create(nameof(HeaderRowHeight), typeof(double), typeof(DataGrid), 40.0);

        private readonly ListView _list;

        public DataGrid()
        {
            _list = new ListView { RowHeight = RowHeight, SelectionMode = ListViewSelectionMode.None, ItemTemplate = new DataTemplate(() => new ViewCell { View = Row() }) };
            Content = _list;
        }

        public IList<DataGridColumn> ColumnDefinitions { get; } = new ObservableCollection<DataGridColumn>();

        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }
        public int RowHeight { get => (int)GetValue(RowHeightProperty); set => SetValue(RowHeightProperty, value); }
        public DataGridSelectionMode SelectionMode { get => (DataGridSelectionMode)GetValue(SelectionModeProperty); set => SetValue(SelectionModeProperty, value); }
        public Color SelectedBackgroundColor { get => (Color)GetValue(SelectedBackgroundColorProperty); set => SetValue(SelectedBackgroundColorProperty, value); }
        public Color HeaderRowBackgroundColor { get => (Color)GetValue(HeaderRowBackgroundColorProperty); set => SetValue(HeaderRowBackgroundColorProperty, value); }
        public GridSeparatorVisibility GridSeparatorVisibility { get => (GridSeparatorVisibility)GetValue(GridSeparatorVisibilityProperty); set => SetValue(GridSeparatorVisibilityProperty, value); }
        public GridSeparatorVisibility HeaderSeparatorVisibility { get => (GridSeparatorVisibility)GetValue(HeaderSeparatorVisibilityProperty); set => SetValue(HeaderSeparatorVisibilityProperty, value); }
        public Color HeaderRowSeparatorColor { get => (Color)GetValue(HeaderRowSeparatorColorProperty); set => SetValue(HeaderRowSeparatorColorProperty, value); }
        public Color HeaderColumnSeparatorColor { get => (Color)GetValue(HeaderColumnSeparatorColorProperty); set => SetValue(HeaderColumnSeparatorColorProperty, value); }
        public double HeaderRowHeight { get => (double)GetValue(HeaderRowHeightProperty); set => SetValue(HeaderRowHeightProperty, value); }

        private View Row()
        {
            var row = new Grid { ColumnSpacing = 0 };
            for (var i = 0; i < ColumnDefinitions.Count; i++)
            {
                row.ColumnDefinitions.Add(new ColumnDefinition { Width = ColumnDefinitions[i].ColumnWidth });
                if (ColumnDefinitions[i].CellTemplate?.CreateContent() is View cell)
                {
                    Grid.SetColumn(cell, i);
                    row.Children.Add(cell);
                }
            }
            return row;
        }
    }
}

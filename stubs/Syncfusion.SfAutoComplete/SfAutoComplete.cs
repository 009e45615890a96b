// Stand-in for Syncfusion's SfAutoComplete (not served): a text box with the DataSource items that
// contain its text listed under it as suggestions. Tapping one selects it (SelectedItem); pressing
// enter raises Completed.
using System;
using System.Collections;
using System.Linq;
using Xamarin.Forms;

namespace Syncfusion.SfAutoComplete.XForms
{
    public class SfAutoComplete : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SfAutoComplete), null, BindingMode.TwoWay,
            propertyChanged: (b, o, n) => ((SfAutoComplete)b).OnTextChanged());
        public static readonly BindableProperty SelectedItemProperty = BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfAutoComplete), null, BindingMode.TwoWay);
        public static readonly BindableProperty DataSourceProperty = BindableProperty.Create(nameof(DataSource), typeof(IEnumerable), typeof(SfAutoComplete), null,
            propertyChanged: (b, o, n) => ((SfAutoComplete)b).Suggest());
        public static readonly BindableProperty WatermarkProperty = BindableProperty.Create(nameof(Watermark), typeof(string), typeof(SfAutoComplete), null,
            propertyChanged: (b, o, n) => ((SfAutoComplete)b)._entry.Placeholder = (string)n);
        /// <summary>
        /// This and the color, border and corner properties after it are only stored. Nothing reads
        /// them, so the entry and the suggestion list look the same whatever they hold, unlike
        /// Syncfusion's control, which draws with them.
        /// </summary>
        public static readonly BindableProperty WatermarkColorProperty = BindableProperty.Create(nameof(WatermarkColor), typeof(Color), typeof(SfAutoComplete), Color.Default);
        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(nameof(TextColor), typeof(Color), typeof(SfAutoComplete), Color.Default);
        public static readonly BindableProperty ClearButtonColorProperty = BindableProperty.Create(nameof(ClearButtonColor), typeof(Color), typeof(SfAutoComplete), Color.Default);
        public static readonly BindableProperty NoResultsFoundTextProperty = BindableProperty.Create(nameof(NoResultsFoundText), typeof(string), typeof(SfAutoComplete), null);
        public static readonly BindableProperty NoResultsFoundTextColorProperty = BindableProperty.Create(nameof(NoResultsFoundTextColor), typeof(Color), typeof(SfAutoComplete), Color.Default);
        public static readonly BindableProperty ShowBorderProperty = BindableProperty.Create(nameof(ShowBorder), typeof(bool), typeof(SfAutoComplete), true);
        public static readonly BindableProperty DropDownCornerRadiusProperty = BindableProperty.Create(nameof(DropDownCornerRadius), typeof(double), typeof(SfAutoComplete), 0.0);

        private readonly Entry _entry = new Entry();
        private readonly StackLayout _suggestions = new StackLayout();

        public SfAutoComplete()
        {
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _entry.Completed += (s, e) => Completed?.Invoke(this, EventArgs.Empty);
            Content = new StackLayout { Spacing = 0, Children = { _entry, _suggestions } };
        }

        public event EventHandler Completed;

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public object SelectedItem { get => GetValue(SelectedItemProperty); set => SetValue(SelectedItemProperty, value); }
        public IEnumerable DataSource { get => (IEnumerable)GetValue(DataSourceProperty); set => SetValue(DataSourceProperty, value); }
        public string Watermark { get => (string)GetValue(WatermarkProperty); set => SetValue(WatermarkProperty, value); }
        public Color WatermarkColor { get => (Color)GetValue(WatermarkColorProperty); set => SetValue(WatermarkColorProperty, value); }
        public Color TextColor { get => (Color)GetValue(TextColorProperty); set => SetValue(TextColorProperty, value); }
        public Color ClearButtonColor { get => (Color)GetValue(ClearButtonColorProperty); set => SetValue(ClearButtonColorProperty, value); }
        public string NoResultsFoundText { get => (string)GetValue(NoResultsFoundTextProperty); set => SetValue(NoResultsFoundTextProperty, value); }
        public Color NoResultsFoundTextColor { get => (Color)GetValue(NoResultsFoundTextColorProperty); set => SetValue(NoResultsFoundTextColorProperty, value); }
        public bool ShowBorder { get => (bool)GetValue(ShowBorderProperty); set => SetValue(ShowBorderProperty, value); }
        public double DropDownCornerRadius { get => (double)GetValue(DropDownCornerRadiusProperty); set => SetValue(DropDownCornerRadiusProperty, value); }

        private void OnTextChanged() => Suggest();

        /// <summary>The items holding the typed text, under the box; with no text, none.</summary>
        private void Suggest()
        {
            _suggestions.Children.Clear();
            if (string.IsNullOrEmpty(Text) || DataSource == null) return;
            // Matching is by containment, ignoring case, so "ar" finds "Paris". Syncfusion's
            // SfAutoComplete defaults to StartsWith matching, where "ar" would not find it.
            var matches = DataSource.Cast<object>().Where(item => item?.ToString().IndexOf(Text, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
            if (matches.Count == 0 && NoResultsFoundText != null) _suggestions.Children.Add(new Label { Text = NoResultsFoundText });
            foreach (var item in matches)
            {
                var suggestion = new Label { Text = item.ToString() };
                var tap = new TapGestureRecognizer();
                tap.Tapped += (s, e) =>
                {
                    // A tap sets SelectedItem and clears the list but leaves Text as typed.
                    // Syncfusion's control also puts the chosen item's text in the box.
                    SelectedItem = item;
                    _suggestions.Children.Clear();
                };
                suggestion.GestureRecognizers.Add(tap);
                _suggestions.Children.Add(suggestion);
            }
        }
    }
}

/*
 * Builds a horizontal chip from two labels whose text, size and colour are bound back to the Tag's
 * own bindable properties, so setting a property on the Tag updates the inner labels without any
 * change handlers. Each label carries its own tap recognizer. The text's recognizer runs
 * TagCommand with no parameter, and the icon's runs IconCommand with the current Text as
 * parameter. The icon label draws its glyph from the MaterialCommunityIcons font resource.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Quavenor.Controls.SharedViews
{
    /// <summary>
    /// A chip: its text, which runs TagCommand when tapped, and an optional icon that runs IconCommand
    /// with the tag's text (the item it removes).
    /// </summary>
    public class Tag : ContentView
    {
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(Tag), null);
        public static readonly BindableProperty FontSizeProperty = BindableProperty.Create(nameof(FontSize), typeof(double), typeof(Tag), 14.0);
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(Tag), null);
        public static readonly BindableProperty IconTextColorProperty = BindableProperty.Create(nameof(IconTextColor), typeof(Color), typeof(Tag), Color.Default);
        public static readonly BindableProperty IconFontSizeProperty = BindableProperty.Create(nameof(IconFontSize), typeof(double), typeof(Tag), 14.0);
        public static readonly BindableProperty TagCommandProperty = BindableProperty.Create(nameof(TagCommand), typeof(ICommand), typeof(Tag), null);
        public static readonly BindableProperty IconCommandProperty = BindableProperty.Create(nameof(IconCommand), typeof(ICommand), typeof(Tag), null);

        public Tag()
        {
            var text = new Label { VerticalTextAlignment = TextAlignment.Center };
            // The bindings use source: this, so they track the Tag's own properties rather than
            // the BindingContext inherited from the page.
            text.SetBinding(Label.TextProperty, new Binding(nameof(Text), source: this));
            text.SetBinding(Label.FontSizeProperty, new Binding(nameof(FontSize), source: this));
            var textTap = new TapGestureRecognizer();
            // Binding the command rather than copying it keeps the recognizer in step when
            // TagCommand is set after construction, as it is from XAML.
            textTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(TagCommand), source: this));
            text.GestureRecognizers.Add(textTap);

            var icon = new Label { VerticalTextAlignment = TextAlignment.Center };
            // This is a dynamic resource, so the font follows the MaterialCommunityIcons entry in
            // the resources even if that entry is replaced later.
            icon.SetDynamicResource(Label.FontFamilyProperty, "MaterialCommunityIcons");
            icon.SetBinding(Label.TextProperty, new Binding(nameof(Icon), source: this));
            icon.SetBinding(Label.TextColorProperty, new Binding(nameof(IconTextColor), source: this));
            icon.SetBinding(Label.FontSizeProperty, new Binding(nameof(IconFontSize), source: this));
            var iconTap = new TapGestureRecognizer();
            iconTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding(nameof(IconCommand), source: this));
            // The parameter is the tag's text, so one IconCommand shared by many tags can tell
            // which tag was tapped.
            iconTap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding(nameof(Text), source: this));
            icon.GestureRecognizers.Add(iconTap);

            Padding = new Thickness(12, 4);
            // The text comes before the icon, with a spacing of 6 between them, inside the 12-by-4
            // padding.
            Content = new StackLayout { Orientation = StackOrientation.Horizontal, Spacing = 6, Children = { text, icon } };
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }
        public double FontSize { get => (double)GetValue(FontSizeProperty); set => SetValue(FontSizeProperty, value); }
        public string Icon { get => (string)GetValue(IconProperty); set => SetValue(IconProperty, value); }
        public Color IconTextColor { get => (Color)GetValue(IconTextColorProperty); set => SetValue(IconTextColorProperty, value); }
        public double IconFontSize { get => (double)GetValue(IconFontSizeProperty); set => SetValue(IconFontSizeProperty, value); }
        public ICommand TagCommand { get => (ICommand)GetValue(TagCommandProperty); set => SetValue(TagCommandProperty, value); }
        public ICommand IconCommand { get => (ICommand)GetValue(IconCommandProperty); set => SetValue(IconCommandProperty, value); }
    }
}

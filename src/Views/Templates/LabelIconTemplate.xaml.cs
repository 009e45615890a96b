/*
 * Wraps a title element and an icon element defined in XAML in a reusable view, and exposes
 * bindable properties that forward their values to those child elements. Each property's change
 * callback casts the owning view and writes the new value straight onto the Title or Icon element,
 * so the children change only when a property value actually changes.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelIconTemplate : ContentView
    {
        public LabelIconTemplate()
        {
            // Builds the Title and Icon elements from XAML; the change callbacks below dereference
            // them, so they must exist before any property is set.
            InitializeComponent();
        }

        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create(
                "TitleText",
                typeof(string),
                typeof(LabelIconTemplate),
                string.Empty,
                BindingMode.OneWay,
                propertyChanged: TitleTextPropertyChanged);

        public string TitleText
        {
            // Returns null when the stored value is null.
            get { return GetValue(TitleTextProperty)?.ToString(); }
            set { SetValue(TitleTextProperty, value); }
        }

        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            LabelIconTemplate templateLabelIcon = (LabelIconTemplate)bindable;

            // A null new value clears the title text.
            templateLabelIcon.Title.Text = newValue?.ToString();
        }

        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create(
                "Icon",
                typeof(string),
                typeof(LabelIconTemplate),
                string.Empty,
                BindingMode.OneWay,
                propertyChanged: IconPropertyChanged);

        public string IconSource
        {
            get { return GetValue(IconSourceProperty)?.ToString(); }
            set { SetValue(IconSourceProperty, value); }
        }

        private static void IconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            LabelIconTemplate templateLabelIcon = (LabelIconTemplate)bindable;

            // The icon is shown as text, so the string is assigned to the element's Text rather
            // than loaded as an image.
            templateLabelIcon.Icon.Text = newValue?.ToString();
        }

        public static readonly BindableProperty TextColorProperty = BindableProperty.Create(
            nameof(TextColor),
            typeof(Color),
            typeof(LabelIconTemplate),
            Color.Default,
            BindingMode.TwoWay,
            propertyChanged: (bindable, oldValue, newValue) => {
                var control = (LabelIconTemplate)bindable;
                // Only the icon's color follows this property; the title keeps its own color.
                control.Icon.TextColor = (Color)newValue;
            });

        public Color TextColor
        {
            get { return (Color)GetValue(TextColorProperty); }
            set { SetValue(TextColorProperty, value); }
        }
    }
}

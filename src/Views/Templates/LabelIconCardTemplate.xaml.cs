/*
 * Card view showing a title and an icon; each of its two bindable properties copies every new
 * value into a child element named in the XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LabelIconCardTemplate : ContentView {
        public LabelIconCardTemplate() {
            InitializeComponent();
        }

        /// <summary>
        /// Defaults to an empty string and binds two-way; the callback runs only on a change, so
        /// setting the default leaves the XAML text untouched.
        /// </summary>
        public static readonly BindableProperty TitleTextProperty = BindableProperty.Create("TitleText", typeof(string), typeof(LabelIconCardTemplate), "", BindingMode.TwoWay, propertyChanged: TitleTextPropertyChanged);

        public string TitleText
        {
            get => GetValue(TitleTextProperty)?.ToString();
            set => SetValue(TitleTextProperty, value);
        }

        /// <summary>
        /// Pushes the new value into the Title child; a null value clears its text.
        /// </summary>
        private static void TitleTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as LabelIconCardTemplate).Title.Text = newValue?.ToString();
        }

        public static readonly BindableProperty IconSourceProperty = BindableProperty.Create("Icon", typeof(string), typeof(LabelIconCardTemplate), "", BindingMode.TwoWay, propertyChanged: IconPropertyChanged);

        public string IconSource
        {
            get => GetValue(IconSourceProperty)?.ToString();
            set => SetValue(IconSourceProperty, value);
        }

        /// <summary>
        /// The icon is displayed through the Icon child's Text, not as an image.
        /// </summary>
        private static void IconPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as LabelIconCardTemplate).Icon.Text = newValue?.ToString();
        }
    }
}

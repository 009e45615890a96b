/*
 * A reactive content view that draws text on a colored rounded square. It exposes three bindable
 * properties whose change callbacks copy each new value straight onto the Background and Letter
 * elements built from its XAML, rather than binding to them.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ReactiveUI.XamForms;
using Quavenor.ViewModels.Templates;
using ReactiveUI;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoundedSquareLetterIconTemplate : ReactiveContentView<RoundedSquareLetterIconTemplateViewModel>
    {
        /// <summary>
        /// Through this type the name hides the inherited BackgroundColor, so setting it colors the
        /// inner Background element instead of the view itself.
        /// </summary>
        public static readonly BindableProperty BackgroundColorProperty =
            BindableProperty.Create(nameof(BackgroundColor), typeof(Color), typeof(RoundedSquareLetterIconTemplate), defaultValue: Color.Gray, propertyChanged: BackgroundColorPropertyChanged);


        public Color BackgroundColor
        {
            get => (Color)GetValue(BackgroundColorProperty);
            set => SetValue(BackgroundColorProperty, value);
        }

        /// <summary>
        /// Change callbacks run only when a value actually changes, so the defaults (Gray, White,
        /// empty text) are not pushed onto the elements; those keep their XAML values until a
        /// property is assigned.
        /// </summary>
        static void BackgroundColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as RoundedSquareLetterIconTemplate).Background.BackgroundColor = (Color)newValue;
        }

        public static readonly BindableProperty LetterColorProperty =
            BindableProperty.Create(nameof(LetterColor), typeof(Color), typeof(RoundedSquareLetterIconTemplate), defaultValue: Color.White, propertyChanged: LetterColorPropertyChanged);


        public Color LetterColor
        {
            get => (Color)GetValue(LetterColorProperty);
            set => SetValue(LetterColorProperty, value);
        }

        static void LetterColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as RoundedSquareLetterIconTemplate).Letter.TextColor = (Color)newValue;
        }

        public static readonly BindableProperty LetterTextProperty =
            BindableProperty.Create(nameof(LetterText), typeof(string), typeof(RoundedSquareLetterIconTemplate), defaultValue: "", propertyChanged: LetterTextPropertyChanged);


        public string LetterText
        {
            get => GetValue(LetterTextProperty).ToString();
            set => SetValue(LetterTextProperty, value);
        }

        static void LetterTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            (bindable as RoundedSquareLetterIconTemplate).Letter.Text = newValue.ToString();
        }

        public RoundedSquareLetterIconTemplate()
        {
            // Creates the Background and Letter elements that every change callback writes to.
            InitializeComponent();

            this.WhenActivated(disposableRegistration =>
            {

            });
        }
    }
}

using Quavenor.ViewModels.Templates;

using ReactiveUI;
using ReactiveUI.XamForms;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    public partial class DescriptionValueTemplate : ReactiveContentView<DescriptionValueTemplateViewModel>
    {
        #region BINDABLE PROPERTIES

        /// <summary>
        /// Defaults to an empty string, so the label stays blank until a value is bound.
        /// </summary>
        public static readonly BindableProperty ValueProperty =
            BindableProperty.Create(nameof(Value), typeof(string), typeof(DescriptionValueTemplate), "", BindingMode.OneWay, null, ValuePropertyChanged);

        public string Value 
        {
            // Like the label callback, a null value reads as null.
            get =>  GetValue(ValueProperty)?.ToString();
            set => SetValue(ValueProperty, value);
        }

        // When the value of property is changed
        private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Add the actual value to property of view
            (bindable as DescriptionValueTemplate).ValueLabel.Text = newValue?.ToString();
        }


        /// <summary>
        /// The caption is shown in capitals by the label's TextTransform, while this property keeps
        /// the text as it was given.
        /// </summary>
        public static readonly BindableProperty DescriptionProperty =
            BindableProperty.Create(nameof(Description), typeof(string), typeof(DescriptionValueTemplate), "", BindingMode.OneWay, null, DescriptionPropertyChanged);

        public string Description
        {
            // A null Description reads as null, as Value does.
            get => GetValue(DescriptionProperty)?.ToString();
            set => SetValue(DescriptionProperty, value);
        }

        // When the value of property is changed
        private static void DescriptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Add the actual value to property of view
            (bindable as DescriptionValueTemplate).DescriptionLabel.Text = newValue?.ToString();
        }

        #endregion //BINDABLE PROPERTIES


        #region CONSTRUCTORS

        /// <summary>
        /// DescriptionLabel and ValueLabel are created here, and both change callbacks use them.
        /// </summary>
        public DescriptionValueTemplate()
        {
            InitializeComponent();
        }

        #endregion //CONSTRUCTORS
    }
}

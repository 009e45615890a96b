/*
 * Shows an error message with an optional action button by forwarding three bindable properties
 * onto child elements from the XAML half of the class. Each property's changed callback casts the
 * bindable back to this view and writes the new value onto the Button or Message element, so
 * bindings on the template reach the inner controls. The callbacks use those elements, so they
 * depend on the constructor having run InitializeComponent.
 */
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ErrorTemplate : ContentView
    {
        public static readonly BindableProperty CommandProperty =
            BindableProperty.Create(nameof(Command), typeof(ICommand), typeof(ErrorTemplate), null, BindingMode.OneWay,
                null, CommandPropertyChanged);

        public static readonly BindableProperty MessageStringProperty =
            BindableProperty.Create(nameof(MessageString), typeof(string), typeof(ErrorTemplate), null,
                BindingMode.OneWay, null, MessageStringPropertyChanged);

        /// <summary>
        /// Defaults to true. Xamarin.Forms fires the changed callback only when the value actually
        /// changes, so the button's initial visibility comes from the XAML until this property is
        /// set to false.
        /// </summary>
        public static readonly BindableProperty ButtonVisibilityProperty =
            BindableProperty.Create(nameof(ButtonVisibility), typeof(bool), typeof(ErrorTemplate), true,
                BindingMode.OneWay, null, ButtonVisibilityPropertyChanged);

        public ErrorTemplate()
        {
            InitializeComponent();
        }

        public ICommand Command
        {
            get => (ICommand) GetValue(CommandProperty);
            set => SetValue(CommandProperty, value);
        }

        private static void CommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var template = (ErrorTemplate) bindable;
            // Setting this to null clears the button's command.
            template.Button.Command = (ICommand) newValue;
        }

        public string MessageString
        {
            get => (string) GetValue(MessageStringProperty);
            set => SetValue(MessageStringProperty, value);
        }

        private static void MessageStringPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var template = (ErrorTemplate) bindable;
            template.Message.Text = (string) newValue;
        }

        public bool ButtonVisibility
        {
            get => (bool) GetValue(ButtonVisibilityProperty);
            set => SetValue(ButtonVisibilityProperty, value);
        }

        private static void ButtonVisibilityPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var template = (ErrorTemplate) bindable;
            template.Button.IsVisible = (bool) newValue;
        }
    }
}

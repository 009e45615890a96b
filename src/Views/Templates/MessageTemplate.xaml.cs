/*
 * Shows a message as three labels, and each of the Icon, Header and Message bindable properties
 * writes its value straight into one of them.
 */
using Quavenor.ViewModels.Templates;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    /// <summary>
    /// A full-screen message: an icon glyph, a header and a line of text.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MessageTemplate : ReactiveContentView<MessageTemplateViewModel>
    {
        /// <summary>
        /// The callback sets the label directly rather than through a XAML binding. It runs only
        /// when the value changes, so an Icon left at its default null keeps whatever text the XAML
        /// gives the label. The constructor's InitializeComponent creates the labels before any
        /// property is set.
        /// </summary>
        public static readonly BindableProperty IconProperty = BindableProperty.Create(nameof(Icon), typeof(string), typeof(MessageTemplate), null,
            propertyChanged: (bindable, oldValue, newValue) => ((MessageTemplate)bindable).IconLabel.Text = (string)newValue);

        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(string), typeof(MessageTemplate), null,
            propertyChanged: (bindable, oldValue, newValue) => ((MessageTemplate)bindable).HeaderLabel.Text = (string)newValue);

        public static readonly BindableProperty MessageProperty = BindableProperty.Create(nameof(Message), typeof(string), typeof(MessageTemplate), null,
            propertyChanged: (bindable, oldValue, newValue) => ((MessageTemplate)bindable).MessageLabel.Text = (string)newValue);

        public MessageTemplate()
        {
            InitializeComponent();
        }

        public string Icon { get => (string)GetValue(IconProperty); set => SetValue(IconProperty, value); }

        public string Header { get => (string)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }

        public string Message { get => (string)GetValue(MessageProperty); set => SetValue(MessageProperty, value); }
    }
}

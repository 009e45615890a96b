using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views
{
    /// <summary>
    /// Notifications view.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Notifications : ReactiveContentView<ViewModels.NotificationsViewModel>
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Notifications"/> class.
        /// </summary>
        public Notifications()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which applies the XAML, including the Prism
            // view-model autowiring.
            BindingContext = ViewModel;

            this.WhenActivated(disposableRegistration =>
            {
            });
        }
    }
}

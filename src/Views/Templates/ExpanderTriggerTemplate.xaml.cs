/*
 * Code-behind for a compiled XAML content view whose constructor only loads the XAML-defined
 * layout.
 */
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ExpanderTriggerTemplate : ContentView {
        public ExpanderTriggerTemplate() {
            InitializeComponent();
        }
    }
}

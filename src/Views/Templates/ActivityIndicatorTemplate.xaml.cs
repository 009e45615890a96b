/*
 * Code-behind for a content view whose XAML markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivityIndicatorTemplate : ContentView
    {
        public ActivityIndicatorTemplate()
        {
            // Builds the children declared in the markup.
            InitializeComponent();
        }
    }
}

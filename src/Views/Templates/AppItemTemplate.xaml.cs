/*
 * Code-behind for a ReactiveUI content view typed to AppItemTemplateViewModel, with its layout
 * defined in XAML.
 */
using Quavenor.ViewModels.Templates;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    public partial class AppItemTemplate : ReactiveContentView<AppItemTemplateViewModel>
    {
        public AppItemTemplate()
        {
            // Builds the children declared in the markup.
            InitializeComponent();
        }
    }
}

/*
 * Reactive content view typed to AppProgressNoteItemTemplateViewModel, with its layout defined in
 * the paired XAML.
 */
using Quavenor.ViewModels.Templates;
using ReactiveUI.XamForms;
using Rg.Plugins.Popup.Pages;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    public partial class AppProgressNoteItemTemplate : ReactiveContentView<AppProgressNoteItemTemplateViewModel>
    {
        public AppProgressNoteItemTemplate()
        {
            // Builds the XAML-declared elements, so named children exist only after this call.
            InitializeComponent();
        }
    }
}

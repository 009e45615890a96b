/*
 * Code-behind for a ReactiveUI content view typed to ReportItemTemplateViewModel, with its layout
 * defined in XAML.
 */
using Quavenor.ViewModels;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    public partial class ReportItemTemplate : ReactiveContentView<ReportItemTemplateViewModel>
    {
        public ReportItemTemplate()
        {
            // Builds the XAML layout; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}

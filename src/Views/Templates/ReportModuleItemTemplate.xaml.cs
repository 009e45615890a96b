using Quavenor.ViewModels;
using ReactiveUI.XamForms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    /// <summary>
    /// One report module tile (Census, Staffing, Clinical): its icon, title and number of reports.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReportModuleItemTemplate : ReactiveContentView<ReportModuleItemTemplateViewModel>
    {
        public ReportModuleItemTemplate()
        {
            InitializeComponent();
        }
    }
}

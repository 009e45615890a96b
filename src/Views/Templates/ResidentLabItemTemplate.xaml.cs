using Quavenor.ViewModels.Templates;
using ReactiveUI.XamForms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    /// <summary>One lab result: test, report, when, result and range, and its abnormality code (a LabDto context).</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResidentLabItemTemplate : ReactiveContentView<ResidentLabItemTemplateViewModel>
    {
        public ResidentLabItemTemplate()
        {
            InitializeComponent();
        }
    }
}

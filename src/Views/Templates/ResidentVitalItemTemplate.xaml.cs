using Quavenor.Helpers;
using Quavenor.Rest.Dto;
using Quavenor.ViewModels.Templates;
using ReactiveUI.XamForms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    /// <summary>One current vital: its icon, type, result and when it was taken (a VitalDto context).</summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResidentVitalItemTemplate : ReactiveContentView<ResidentVitalItemTemplateViewModel>
    {
        public ResidentVitalItemTemplate()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            IconLabel.Text = BindingContext is VitalDto vital ? Util.GetIconForVital(vital.Type) : null;
        }
    }
}

using System.Reactive.Disposables;
using Quavenor.Constants;
using Quavenor.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Rg.Plugins.Popup.Extensions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : ReactiveContentView<DashboardViewModel>
    {
        
    }
}

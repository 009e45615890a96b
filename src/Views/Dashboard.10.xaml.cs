using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavenor.ViewModels;
using System.Reactive.Disposables;
using Prism.Navigation;
using System.Reactive;
using System.Reactive.Linq;
using Microcharts;
using Microcharts.Forms;
using SkiaSharp;
using Rg.Plugins.Popup.Services;
using Quavenor.Views.Templates;
using UXDivers.Grial;
using GrialColors = Quavenor.Constants.GrialColors;

namespace Quavenor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : ReactiveContentView<DashboardViewModel>
    {
	}
}

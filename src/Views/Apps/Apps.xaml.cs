/*
 * Content view that shows a list of apps or an empty-list message. What it displays follows
 * AppsViewModel through ReactiveUI one-way bindings, which are created each time the view
 * activates and disposed when it deactivates.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.ViewModels;
using Quavenor.ViewModels.Apps;
using ReactiveUI;
using ReactiveUI.XamForms;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Apps
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Apps : ReactiveContentView<AppsViewModel>
    {
        public Apps()
        {
            InitializeComponent();

            BindingContext = ViewModel;

            this.WhenActivated(disposableRegistration =>
            {
                // ScrollView visibility takes NoApps through the shared converter function, while
                // the empty-list message below uses NoApps directly.
                this.OneWayBind(ViewModel,
                                vm => vm.NoApps,
                                view => view.ScrollView.IsVisible,
                                Util.ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel,
                                vm => vm.NoApps,
                                view => view.NoAppsMessageTemplate.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                // Replacing the Apps collection on the view model replaces the list's ItemsSource.
                this.OneWayBind(ViewModel,
                                vm => vm.Apps,
                                view => view.AppList.ItemsSource)
                    .DisposeWith(disposableRegistration);
            });
        }
    }
}

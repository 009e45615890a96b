namespace Quavenor.Views
{
    using Quavenor.ViewModels;
    using ReactiveUI;
    using ReactiveUI.XamForms;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Reactive.Disposables;
    using System.Reactive.Linq;
    using UXDivers.Grial;
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    [SuppressMessage("ReSharper", "EF1001")]
    [SuppressMessage("ReSharper", "RCS1155")]
    [SuppressMessage("ReSharper", "UnusedVariable")]
    public partial class Dashboard : ReactiveContentView<DashboardViewModel>
    {
        public Dashboard()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                // The cast assumes the XAML root is a PointsDashboard and throws
                // InvalidCastException on activation if it is not.
                var root = (PointsDashboard)this.Content;

                root.GetObservable(GrialPointsModule.CenterProperty)
                    .Subscribe(this.OnCenterPropertyChanged);

                root.GetObservable(GrialPointsModule.UserHasMovedProperty)
                    .DistinctUntilChanged()
                    .Subscribe(hasMoved => this.HideOnboardingPopup(min: !hasMoved));
                
                // The third expression supplies the command parameter, so the close button's
                // Command is passed each time the command runs. The binding is disposed on
                // deactivation.
                _ = root.BindCommand(this.ViewModel, vm => vm.NotifyWorkingOfflineCommand,
                        view => view.NotifyWorkingOfflineButton,
                        view => view.OfflineNotificationCloseButton.Command)
                    .DisposeWith(disposables);
            });
        }

        [SuppressMessage("ReSharper", "VirtualMemberCallInConstructor")]
        [SuppressMessage("ReSharper", "AsyncVoidMethod")]
        private async void OnCenterPropertyChanged(PointsDashboard.PointData pointData)
        {
            // A null point means the selection was cleared, so the panel is hidden and nothing is
            // loaded.
            if (pointData is null)
            {
                this.HideInfoPopup();

                return;
            }

            // The entries are set before the panel is shown, so it never appears empty.
            this.BestEntriesCollection.ItemsSource = await this.ViewModel.LoadBestEntries(pointData.Point);
            this.ShowInfoPopup();
        }

        private void HideOnboardingPopup(bool min)
        {
            if (min)
            {
                this.HidePopupTwo();
            }
        }
    }
}

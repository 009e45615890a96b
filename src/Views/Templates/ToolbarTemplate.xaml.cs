/*
 * Shows a facility picker in a toolbar and keeps it in step with a ToolbarTemplateViewModel.
 * Bindings are set up on each activation and dropped on deactivation, and tapping the picker area
 * forces the picker to open.
 */
using ReactiveUI;
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Prism.Navigation.Xaml;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavenor.ViewModels.Templates;
using ReactiveUI.XamForms;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ToolbarTemplate : ReactiveContentView<ToolbarTemplateViewModel>
    {
        public ToolbarTemplate()
        {
            InitializeComponent();

            BindingContext = ViewModel;

            // Disposing through disposableRegistration removes these bindings when the view is
            // deactivated.
            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel, vm => vm.FacilitiesString, view => view.FacilityPicker.ItemsSource).DisposeWith(disposableRegistration);
                // A two-way binding, so picking an item writes SelectedFacility back to the view
                // model.
                this.Bind(ViewModel, vm => vm.SelectedFacility, view => view.FacilityPicker.SelectedItem).DisposeWith(disposableRegistration);
                this.OneWayBind(ViewModel, vm => vm.IsFacilityLoaded, view => view.FacilityPickerGrid.IsVisible).DisposeWith(disposableRegistration);
            });
        }

        void FacilityPickerTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // Unfocusing first makes the following Focus call take effect even when the picker
                // already has focus.
                if (FacilityPicker.IsFocused)
                {
                    FacilityPicker.Unfocus();
                }

                FacilityPicker.Focus();
            });

        }
    }
}

/*
 * Code-behind for a filter popup that connects a FilterViewModel to its controls. When the page
 * activates, ReactiveUI bindings drive section visibility, the facility picker, the swipe command
 * and the date-range buttons. Each binding is added to the activation's disposable set, so it is
 * released when the page deactivates. Two XAML event handlers reopen the facility picker when it
 * is tapped and forward a date-range button's label to the view model.
 */
using System;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quavenor.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using static Quavenor.Helpers.Util; 

namespace Quavenor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Filter : BasePopupPage<FilterViewModel>
    {
        public Filter()
        {
            InitializeComponent();

            // Also exposes the view model as the binding context, which Button_OnClicked reads
            // back and casts to FilterViewModel.
            BindingContext = ViewModel;

            this.WhenActivated(disposableRegistration =>
            {
                // These two bindings pass through ViewModelToViewConverterFunc; the other
                // visibility bindings assign the flag directly.
                this.OneWayBind(ViewModel,
                    vm => vm.ShowAllNoteTypes,
                    view => view.NoteTypePanel.IsVisible,
                    ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel,
                        vm => vm.ShowAllVitalTypes,
                        view => view.VitalTypePanel.IsVisible,
                        ViewModelToViewConverterFunc)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                        vm => vm.ShowFacilityPicker,
                        view => view.FacilityPickerSection.IsVisible)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                        vm => vm.ShowDateRange,
                        view => view.DateRangeSection.IsVisible)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                        vm => vm.ShowNoteTypes,
                        view => view.NoteTypeSection.IsVisible)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                        vm => vm.ShowVitalTypes,
                        view => view.VitalTypeSection.IsVisible)
                    .DisposeWith(disposableRegistration);
                
                this.OneWayBind(ViewModel,
                        vm => vm.SwipeCommand,
                        view => view.FilterSwipeGestureRecognizer.Command)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                        vm => vm.FacilitiesString,
                        view => view.FacilityPicker.ItemsSource)
                    .DisposeWith(disposableRegistration);
                     
                // Two-way binding, so the user's picker choice is written back to SelectedFacility
                // as well as shown from it.
                this.Bind(ViewModel,
                        vm => vm.SelectedFacility,
                        view => view.FacilityPicker.SelectedItem)
                    .DisposeWith(disposableRegistration);
                
                // Keeps the picker grid hidden until IsFacilityLoaded is true.
                this.OneWayBind(ViewModel,
                        vm => vm.IsFacilityLoaded,
                        view => view.FacilityPickerGrid.IsVisible)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel,
                        vm => vm.DateRanges,
                        view => view.DateFilterRepeater.ItemsSource)
                    .DisposeWith(disposableRegistration);
            });
        }

        private void FacilityPickerTapped(object sender, EventArgs e)
        {
            // Runs on the main thread because focus changes touch a native control.
            Device.BeginInvokeOnMainThread(() =>
            {
                // Unfocusing first means a picker that is already focused still receives a fresh
                // Focus call when tapped again.
                if (FacilityPicker.IsFocused) FacilityPicker.Unfocus();
                FacilityPicker.Focus();
            });
        }

        private void Button_OnClicked(object sender, EventArgs e)
        {
            // The button's visible Text is the value passed to TapDateRangeCommand.
            string text = ((Button)sender).Text;
            ((FilterViewModel)BindingContext)
                .TapDateRangeCommand.Execute(text);
        }
    }
}

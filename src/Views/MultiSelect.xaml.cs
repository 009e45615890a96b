/*
 * Popup page that shows the view model's multi-select items in a list and wires a swipe gesture to
 * its command, binding both only while the page is active. Checkbox event handlers forward changes
 * to view model commands.
 */
using System.Reactive.Disposables;
using Quavenor.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace Quavenor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MultiSelect : BasePopupPage<MultiSelectViewModel>
    {
        public MultiSelect()
        {
            InitializeComponent();
            // The checkbox handlers cast BindingContext back to the view model, so they depend on
            // this assignment.
            this.BindingContext = ViewModel;

            // Both bindings are disposed when the page deactivates.
            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel, vm => vm.MultiSelectItems, view => view.ListView.ItemsSource)
                    .DisposeWith(disposableRegistration);

                this.OneWayBind(ViewModel, vm => vm.SwipeCommand, view => view.FilterSwipeGestureRecognizer.Command)
                    .DisposeWith(disposableRegistration);
            });
        }

        void CheckBox_OnCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            ((MultiSelectViewModel)BindingContext).ResetAllIsCheckedCommand.Execute();
        }

        void CheckBox_OnAllCheckedChanged(object sender, CheckedChangedEventArgs e)
        {
            // The new checked state of the "all" checkbox is passed to the command.
            var isChecked = e.Value;
            ((MultiSelectViewModel)BindingContext).AllIsCheckedCommand.Execute(isChecked);
        }
    }
}

/*
 * Shows a progress note page whose error layout and scroll view switch visibility with the view
 * model's Error and Success flags, bound only while the page is active.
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
    public partial class ProgressNoteDetail : ReactiveContentPage<ProgressNoteDetailViewModel>
    {
        public ProgressNoteDetail()
        {
            InitializeComponent();
            BindingContext = ViewModel;

            this.WhenActivated(disposableRegistration =>
            {
                this.OneWayBind(ViewModel, vm => vm.Error, view => view.ErrorLayout.IsVisible).DisposeWith(disposableRegistration);
                // The two flags are bound separately, so both panels show or hide together
                // whenever the view model sets both alike.
                this.OneWayBind(ViewModel, vm => vm.Success, view => view.ScrollView.IsVisible).DisposeWith(disposableRegistration);
            });
        }
    }
}

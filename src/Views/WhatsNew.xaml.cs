using System.Reactive.Disposables;
using Prism.Mvvm;
using Quavenor.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views
{	
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class WhatsNew : ReactiveContentPage<WhatsNewViewModel>
	{
        public WhatsNew()
		{
			// Must run first so the WebView field exists before the binding below uses it.
			InitializeComponent ();

            BindingContext = ViewModel;

            // The binding is disposed when the page deactivates, so the web view follows
            // HtmlString only while the screen is open.
            this.WhenActivated(disposables => this.OneWayBind(ViewModel, vm => vm.HtmlString, view => view.WebView.Source).DisposeWith(disposables));
        }
    }
}

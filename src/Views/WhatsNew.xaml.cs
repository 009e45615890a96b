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
			// Must run first; the XAML's HtmlWebViewSource then binds HtmlString through this BindingContext.
			InitializeComponent ();

            BindingContext = ViewModel;
        }
    }
}

/*
 * Page code-behind that links its view model's tab-selected command to the tab control's command
 * while the page is active.
 */
using System.Reactive.Disposables;
using Quavenor.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Tabs : ReactiveContentPage<TabsViewModel>
	{
		public Tabs ()
		{
			InitializeComponent ();
			BindingContext = ViewModel;

			this.WhenActivated(disposableRegistration =>
			{
				// This two-way binding is disposed when the page deactivates and recreated on each
				// activation.
				this.Bind(ViewModel,
					vm => vm.TabSelectedCommand,
					view => view.TabControl.TabSelectedCommand)
					.DisposeWith(disposableRegistration);
			});
		}
	}
}

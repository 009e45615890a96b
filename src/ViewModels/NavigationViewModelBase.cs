using Prism.AppModel;
using Prism.Navigation;

namespace Quavenor.ViewModels
{
    /// <summary>
    /// Base for the view models of navigated pages: Prism calls Initialize, OnNavigatedTo and
    /// OnNavigatedFrom, and OnAppearing/OnDisappearing as the page shows and hides. All do nothing
    /// unless overridden.
    /// </summary>
    public class NavigationViewModelBase : ViewModelBase, INavigationAware, IInitialize, IPageLifecycleAware
    {
        public virtual void Initialize(INavigationParameters parameters) { }

        public virtual void OnNavigatedTo(INavigationParameters parameters) { }

        public virtual void OnNavigatedFrom(INavigationParameters parameters) { }

        public virtual void OnAppearing() { }

        public virtual void OnDisappearing() { }
    }
}

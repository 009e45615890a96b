// Stand-in for Prism's navigation (Prism.Forms is not served): parameters, results, the lifecycle
// interfaces and a page navigation service with the behaviours this app relies on.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism.AppModel;
using Prism.Common;
using Prism.Mvvm;
using Prism.Unity;
using Xamarin.Forms;

namespace Prism.Common
{
    public interface IParameters
    {
        bool ContainsKey(string key);
        object this[string key] { get; }
        T GetValue<T>(string key);
    }
}

namespace Prism.AppModel
{
    public interface IPageLifecycleAware
    {
        void OnAppearing();
        void OnDisappearing();
    }
}

namespace Prism.Navigation
{
    public enum NavigationMode { Back, New }

    public interface INavigationParameters : IParameters { }

    public class NavigationParameters : INavigationParameters, IEnumerable<KeyValuePair<string, object>>
    {
        private readonly List<KeyValuePair<string, object>> _entries = new List<KeyValuePair<string, object>>();

        internal NavigationMode? Mode { get; set; }

        public void Add(string key, object value) => _entries.Add(new KeyValuePair<string, object>(key, value));

        public bool ContainsKey(string key) => _entries.Any(e => e.Key == key);

        public object this[string key] => _entries.FirstOrDefault(e => e.Key == key).Value;

        /// <summary>A missing key or a value of another type gives default(T).</summary>
        public T GetValue<T>(string key) => this[key] is T value ? value : default;

        public IEnumerator<KeyValuePair<string, object>> GetEnumerator() => _entries.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public static class NavigationParametersExtensions
    {
        public static NavigationMode GetNavigationMode(this INavigationParameters parameters) =>
            (parameters as NavigationParameters)?.Mode ?? throw new ArgumentException("No navigation mode");
    }

    public interface INavigationResult
    {
        bool Success { get; }
        Exception Exception { get; }
    }

    internal class NavigationResult : INavigationResult
    {
        public bool Success { get; set; }
        public Exception Exception { get; set; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(INavigationParameters parameters);
        void OnNavigatedFrom(INavigationParameters parameters);
    }

    public interface IInitialize
    {
        void Initialize(INavigationParameters parameters);
    }

    public interface INavigationService
    {
        Task<INavigationResult> NavigateAsync(string name);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters);
        Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated = true);
        Task<INavigationResult> GoBackAsync();
        Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation = null, bool animated = true);
    }

    /// <summary>
    /// Navigates relative to the page (or the view inside a page) it was made for. "app:///A/B" replaces
    /// the main page; a "NavigationPage" segment wraps the segments after it; a relative name is pushed
    /// on the page's NavigationPage, or modally when the page has none or modal navigation is asked for.
    /// </summary>
    public class PageNavigationService : INavigationService
    {
        private readonly BindableObject _owner;
        private static bool _goingBack;

        public PageNavigationService() { }

        internal PageNavigationService(BindableObject owner) { _owner = owner; }

        private static Application App => Application.Current;

        /// <summary>The owner's page; a view not (yet) in a page, or no owner, uses the page on top.</summary>
        internal Page Page
        {
            get
            {
                for (var element = _owner as Element; element != null; element = element.Parent)
                    if (element is Page page) return page;
                return CurrentPage();
            }
        }

        internal static Page CurrentPage()
        {
            var page = App.MainPage?.Navigation.ModalStack.LastOrDefault() ?? App.MainPage;
            while (page is NavigationPage navigationPage) page = navigationPage.CurrentPage;
            return page;
        }

        public Task<INavigationResult> NavigateAsync(string name) => NavigateAsync(name, null, null);

        public Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters) =>
            NavigateAsync(name, parameters, null);

        public async Task<INavigationResult> NavigateAsync(string name, INavigationParameters parameters, bool? useModalNavigation, bool animated = true)
        {
            try
            {
                var navigationParameters = parameters as NavigationParameters ?? new NavigationParameters();
                navigationParameters.Mode = NavigationMode.New;
                var absolute = name.StartsWith("app:///") || name.StartsWith("/");
                // Each segment is looked up whole as a registered page name, so a query such as
                // "ViewA?id=1" is not turned into parameters here, unlike Prism, which splits it
                // off and adds its values. Here the lookup in CreatePage throws, and the error
                // comes back in the result.
                var segments = name.Replace("app:///", "").Trim('/').Split('/');
                var pages = segments.Select(CreatePage).ToList();
                foreach (var page in pages)
                    (page.BindingContext as IInitialize)?.Initialize(navigationParameters);

                var first = pages[0];
                for (var i = 1; i < pages.Count; i++)
                {
                    if (pages[i - 1] is NavigationPage navigationPage) await navigationPage.PushAsync(pages[i], false);
                    else await pages[i - 1].Navigation.PushAsync(pages[i], false);
                }

                var source = absolute ? null : Page;
                if (absolute)
                {
                    App.MainPage = first;
                }
                else if (useModalNavigation == true || !(source.Parent is NavigationPage))
                {
                    await App.MainPage.Navigation.PushModalAsync(first, animated);
                }
                else
                {
                    await source.Navigation.PushAsync(first, animated);
                }

                if (source != null) (source.BindingContext as INavigationAware)?.OnNavigatedFrom(navigationParameters);
                foreach (var page in pages)
                    (page.BindingContext as INavigationAware)?.OnNavigatedTo(navigationParameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        public Task<INavigationResult> GoBackAsync() => GoBackAsync(null);

        public async Task<INavigationResult> GoBackAsync(INavigationParameters parameters, bool? useModalNavigation = null, bool animated = true)
        {
            try
            {
                var navigationParameters = parameters as NavigationParameters ?? new NavigationParameters();
                navigationParameters.Mode = NavigationMode.Back;
                var page = Page;
                if (App.MainPage.Navigation.ModalStack.Contains(page))
                    await App.MainPage.Navigation.PopModalAsync(animated);
                else if (page.Parent is NavigationPage navigationPage && navigationPage.Navigation.NavigationStack.Count > 1)
                {
                    _goingBack = true;
                    try { await navigationPage.PopAsync(animated); }
                    finally { _goingBack = false; }
                }
                else
                    return new NavigationResult { Exception = new InvalidOperationException("Nothing to go back to") };

                (page.BindingContext as INavigationAware)?.OnNavigatedFrom(navigationParameters);
                (CurrentPage()?.BindingContext as INavigationAware)?.OnNavigatedTo(navigationParameters);
                return new NavigationResult { Success = true };
            }
            catch (Exception e)
            {
                return new NavigationResult { Exception = e };
            }
        }

        private static Page CreatePage(string key)
        {
            var container = PrismApplication.ContainerExtension;
            if (!container.Pages.TryGetValue(key, out var type))
                throw new KeyNotFoundException($"No page is registered for navigation as '{key}'");
            var page = (Page)Activator.CreateInstance(type);
            if (!(page is NavigationPage) && page.BindingContext == null)
                ViewModelLocator.SetAutowireViewModel(page, true);
            page.Appearing += (s, e) => (page.BindingContext as IPageLifecycleAware)?.OnAppearing();
            page.Disappearing += (s, e) => (page.BindingContext as IPageLifecycleAware)?.OnDisappearing();
            if (page is NavigationPage stack)
                stack.Popped += (s, e) => (_goingBack ? null : CurrentPage()?.BindingContext as INavigationAware)?.OnNavigatedTo(
                    new NavigationParameters { Mode = NavigationMode.Back });
            return page;
        }
    }
}

// Stand-in for ReactiveUI.XamForms (not served): ReactiveContentPage<T> and ReactiveContentView<T>
// keep ViewModel and BindingContext in step; pages activate on Appearing/Disappearing, views on
// IsVisible; RxApp.MainThreadScheduler posts to the Xamarin.Forms UI thread.
using System;
using System.Reactive.Concurrency;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using ReactiveUI;
using Splat;
using Xamarin.Forms;

namespace ReactiveUI.XamForms
{
    public class ReactiveContentPage<TViewModel> : ContentPage, IViewFor<TViewModel> where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(TViewModel), typeof(IViewFor<TViewModel>), null,
            propertyChanged: (bindable, oldValue, newValue) => bindable.BindingContext = newValue);

        static ReactiveContentPage() => PlatformRegistrations.Ensure();

        public TViewModel ViewModel { get => (TViewModel)GetValue(ViewModelProperty); set => SetValue(ViewModelProperty, value); }

        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (TViewModel)value; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext as TViewModel;
        }
    }

    public class ReactiveContentView<TViewModel> : ContentView, IViewFor<TViewModel> where TViewModel : class
    {
        public static readonly BindableProperty ViewModelProperty = BindableProperty.Create(
            nameof(ViewModel), typeof(TViewModel), typeof(IViewFor<TViewModel>), null,
            propertyChanged: (bindable, oldValue, newValue) => bindable.BindingContext = newValue);

        static ReactiveContentView() => PlatformRegistrations.Ensure();

        public TViewModel ViewModel { get => (TViewModel)GetValue(ViewModelProperty); set => SetValue(ViewModelProperty, value); }

        object IViewFor.ViewModel { get => ViewModel; set => ViewModel = (TViewModel)value; }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            ViewModel = BindingContext as TViewModel;
        }
    }

    public class ActivationForViewFetcher : IActivationForViewFetcher
    {
        /// <summary>
        /// Only pages and views get affinity here, and a Cell gets 0. ReactiveUI.XamForms' fetcher
        /// also takes cells and activates them on their Appearing and Disappearing events.
        /// </summary>
        public int GetAffinityForView(Type view) =>
            typeof(Page).IsAssignableFrom(view) || typeof(View).IsAssignableFrom(view) ? 10 : 0;

        public IObservable<bool> GetActivationForView(IActivatableView view)
        {
            if (view is Page page)
                return Observable.Merge(
                        Observable.FromEventPattern(h => page.Appearing += h, h => page.Appearing -= h).Select(_ => true),
                        Observable.FromEventPattern(h => page.Disappearing += h, h => page.Disappearing -= h).Select(_ => false))
                    .DistinctUntilChanged();
            var element = (VisualElement)view;
            return Observable.FromEventPattern<System.ComponentModel.PropertyChangedEventHandler, System.ComponentModel.PropertyChangedEventArgs>(
                    h => element.PropertyChanged += h, h => element.PropertyChanged -= h)
                .Where(e => e.EventArgs.PropertyName == nameof(VisualElement.IsVisible))
                .Select(_ => element.IsVisible)
                .StartWith(element.IsVisible)
                .DistinctUntilChanged();
        }
    }

    /// <summary>Runs work on the Xamarin.Forms UI thread, at once when already there.</summary>
    public class XamarinFormsScheduler : LocalScheduler
    {
        public override IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            var result = new SingleAssignmentDisposable();
            void Run() { if (!result.IsDisposed) result.Disposable = action(this, state); }
            if (dueTime > TimeSpan.Zero)
                Device.StartTimer(dueTime, () => { Device.BeginInvokeOnMainThread(Run); return false; });
            else if (Device.IsInvokeRequired)
                Device.BeginInvokeOnMainThread(Run);
            else
                Run();
            return result;
        }
    }

    /// <summary>Registers the activation fetcher and puts the main-thread scheduler on the UI thread.</summary>
    public static class PlatformRegistrations
    {
        private static bool _ensured;

        public static void Ensure()
        {
            if (_ensured) return;
            _ensured = true;
            RxApp.MainThreadScheduler = new XamarinFormsScheduler();
            Locator.CurrentMutable.RegisterConstant(new ActivationForViewFetcher(), typeof(IActivationForViewFetcher));
        }
    }
}

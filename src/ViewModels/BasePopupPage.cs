/*
 * Gives popup pages a ReactiveUI view base by storing the view model in a bindable property and
 * keeping it in step with BindingContext in both directions. Assigning BindingContext copies it
 * into ViewModel through an as-cast to TViewModel. Assigning ViewModel pushes the new value back
 * into BindingContext through the property-changed callback.
 */
using System.Reactive.Disposables;
using Prism.Mvvm;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace Quavenor.ViewModels
{
    public abstract class BasePopupPage<TViewModel> : PopupPage, ReactiveUI.IViewFor<TViewModel>
        where TViewModel : class
    {
        public TViewModel ViewModel
        {
            get { return (TViewModel) GetValue( ViewModelProperty ); }
            set { SetValue( ViewModelProperty, value ); }
        }

        public static readonly BindableProperty ViewModelProperty
            = BindableProperty.Create( nameof(ViewModel),
            typeof(TViewModel),
            typeof(ReactiveUI.IViewFor<TViewModel>),
            default( TViewModel ),
            BindingMode.OneWay,
            propertyChanged: OnViewModelChanged );

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            ViewModel = base.BindingContext as TViewModel;
        }

        private static void OnViewModelChanged( BindableObject bindableObject, object oldValue, object newValue )
        {
           bindableObject.BindingContext = newValue;
        }

        object ReactiveUI.IViewFor.ViewModel
        {
            get { return ViewModel; }
            // The explicit cast throws InvalidCastException when the object is not a TViewModel,
            // while null passes through unchanged.
            set { ViewModel = (TViewModel) value; }
        }

        protected readonly CompositeDisposable SubscriptionDisposables = new CompositeDisposable();

    }
}

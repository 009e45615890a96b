// Stand-in for Prism's ViewModelLocator, commands and XAML navigation (Prism.Forms is not served).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Prism.Navigation;
using Prism.Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Mvvm")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Navigation.Xaml")]
[assembly: XmlnsDefinition("http://prismlibrary.com", "Prism.Xaml")]

namespace Prism.Mvvm
{
    /// <summary>
    /// Setting AutowireViewModel to true builds the view model at once: the type registered for the
    /// view, else X.Views.Y -> X.ViewModels.YViewModel, resolved with a navigation service of the view.
    /// </summary>
    public static class ViewModelLocator
    {
        public static readonly BindableProperty AutowireViewModelProperty = BindableProperty.CreateAttached(
            "AutowireViewModel", typeof(bool?), typeof(ViewModelLocator), null, propertyChanged: OnAutowireChanged);

        public static bool? GetAutowireViewModel(BindableObject bindable) => (bool?)bindable.GetValue(AutowireViewModelProperty);

        public static void SetAutowireViewModel(BindableObject bindable, bool? value) => bindable.SetValue(AutowireViewModelProperty, value);

        private static void OnAutowireChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if ((bool?)newValue != true) return;
            var container = PrismApplication.ContainerExtension;
            var viewType = bindable.GetType();
            if (!container.ViewModels.TryGetValue(viewType, out var viewModelType))
            {
                var name = viewType.FullName.Replace(".Views.", ".ViewModels.");
                name += name.EndsWith("View") ? "Model" : "ViewModel";
                // A view with no matching view-model type throws here, where Prism leaves the
                // binding context unset.
                viewModelType = viewType.Assembly.GetType(name)
                    ?? throw new InvalidOperationException($"No view model found for {viewType.FullName}");
            }
            bindable.BindingContext = container.Resolve(viewModelType, new PageNavigationService(bindable));
        }
    }
}

namespace Prism.Commands
{
    public class DelegateCommand : ICommand
    {
        private readonly Action _execute;

        public DelegateCommand(Action execute) { _execute = execute; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute() => _execute();

        void ICommand.Execute(object parameter) => Execute();
    }

    public class DelegateCommand<T> : ICommand
    {
        private readonly Action<T> _execute;

        /// <summary>
        /// Any T is accepted here, where Prism's constructor throws for a T that is a non-nullable
        /// value type.
        /// </summary>
        public DelegateCommand(Action<T> execute) { _execute = execute; }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => true;

        public void Execute(T parameter) => _execute(parameter);

        void ICommand.Execute(object parameter) => Execute((T)parameter);
    }
}

namespace Prism.Xaml
{
    public class Parameter : BindableObject
    {
        public static readonly BindableProperty KeyProperty = BindableProperty.Create(nameof(Key), typeof(string), typeof(Parameter));
        public static readonly BindableProperty ValueProperty = BindableProperty.Create(nameof(Value), typeof(object), typeof(Parameter));

        public string Key { get => (string)GetValue(KeyProperty); set => SetValue(KeyProperty, value); }

        public object Value { get => GetValue(ValueProperty); set => SetValue(ValueProperty, value); }
    }

    public class ParameterExtension : Parameter, IMarkupExtension<Parameter>
    {
        public Parameter ProvideValue(IServiceProvider serviceProvider) => this;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => this;
    }

    /// <summary>Navigation parameters written in XAML; their values bind to this list's context.</summary>
    public class Parameters : BindableObject, IList<Parameter>
    {
        private readonly List<Parameter> _items = new List<Parameter>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var item in _items) item.BindingContext = BindingContext;
        }

        internal NavigationParameters ToNavigationParameters()
        {
            var parameters = new NavigationParameters();
            foreach (var item in _items) parameters.Add(item.Key, item.Value);
            return parameters;
        }

        public Parameter this[int index] { get => _items[index]; set => _items[index] = value; }
        public int Count => _items.Count;
        public bool IsReadOnly => false;
        public void Add(Parameter item) { item.BindingContext = BindingContext; _items.Add(item); }
        public void Clear() => _items.Clear();
        public bool Contains(Parameter item) => _items.Contains(item);
        public void CopyTo(Parameter[] array, int arrayIndex) => _items.CopyTo(array, arrayIndex);
        public IEnumerator<Parameter> GetEnumerator() => _items.GetEnumerator();
        public int IndexOf(Parameter item) => _items.IndexOf(item);
        public void Insert(int index, Parameter item) => _items.Insert(index, item);
        public bool Remove(Parameter item) => _items.Remove(item);
        public void RemoveAt(int index) => _items.RemoveAt(index);
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }
}

namespace Prism.Navigation.Xaml
{
    /// <summary>
    /// A command that navigates to Name from the page that holds the element it is set on, with the
    /// CommandParameter's Parameters bound to that element's context.
    /// </summary>
    [ContentProperty(nameof(Name))]
    public class NavigateToExtension : IMarkupExtension<ICommand>, ICommand
    {
        private BindableObject _target;
        private bool _navigating;

        public string Name { get; set; }

        public event EventHandler CanExecuteChanged;

        public ICommand ProvideValue(IServiceProvider serviceProvider)
        {
            _target = (serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetObject as BindableObject;
            return this;
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);

        public bool CanExecute(object parameter) => !_navigating;

        public async void Execute(object parameter)
        {
            var parameters = parameter as Prism.Xaml.Parameters;
            if (parameters != null) parameters.BindingContext = _target?.BindingContext;
            _navigating = true;
            CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            try
            {
                var owner = _target as Element;
                while (owner != null && !(owner is Page)) owner = owner.Parent;
                await new PageNavigationService(owner).NavigateAsync(Name, parameters?.ToNavigationParameters() ?? new NavigationParameters());
            }
            finally
            {
                _navigating = false;
                CanExecuteChanged?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}

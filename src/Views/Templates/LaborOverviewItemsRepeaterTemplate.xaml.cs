/*
 * A reusable view that shows a bindable collection of labor overview items in its GridView. When
 * the collection value changes, the static callback finds the view instance and makes the new
 * collection the grid's ItemsSource, so the grid follows whatever is bound.
 */
using System.Collections.ObjectModel;
using Quavenor.Models;
using Quavenor.ViewModels;
using ReactiveUI.XamForms;
using UXDivers.Grial;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LaborOverviewItemsRepeaterTemplate : ReactiveContentView<LaborOverviewItemsRepeaterTemplateViewModel>
    {
        public static readonly BindableProperty OverviewItemsProperty =
        BindableProperty.Create(
            "OverviewItems",
            typeof(ObservableCollection<LaborOverviewItem>),
            typeof(LaborOverviewItemsRepeaterTemplate),
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OverviewItemsPropertyChanged);
 
        public LaborOverviewItemsRepeaterTemplate()
        {
            // Builds the XAML tree, which creates the GridView that the change callback writes to.
            InitializeComponent();
        }
 
        public ObservableCollection<LaborOverviewItem> OverviewItemsCollection
        {
            get => (ObservableCollection<LaborOverviewItem>)GetValue(OverviewItemsProperty);
            set => SetValue(OverviewItemsProperty, value);
        }
 
        private static void OverviewItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (LaborOverviewItemsRepeaterTemplate)bindable;
            // A null value gives the grid a null ItemsSource, which empties it.
            view.GridView.ItemsSource = (ObservableCollection<LaborOverviewItem>)newValue;
        }
    }
}

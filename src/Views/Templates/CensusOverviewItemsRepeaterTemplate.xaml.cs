/*
 * Lets a parent bind a collection of census overview items and hands each new collection to the
 * GridView element's ItemsSource. The property-changed callback is the only place the grid gets
 * its items.
 */
using System.Collections.ObjectModel;


using Quavenor.Models;
using Quavenor.ViewModels.Reports;

using ReactiveUI;
using ReactiveUI.XamForms;

using UXDivers.Grial;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CensusOverviewItemsRepeaterTemplate : ReactiveContentView<CensusOverviewItemsRepeaterTemplateViewModel>
    {
        #region BINDABLE PROPERTIES

        /// <summary>
        /// The default is null and the mode is OneWay. The callback fires only when the stored
        /// value changes, so setting the same collection again does not reset ItemsSource.
        /// </summary>
        public static readonly BindableProperty OverviewItemsProperty = 
            BindableProperty.Create("OverviewItems", typeof(ObservableCollection<CensusOverviewItem>), typeof(CensusOverviewItemsRepeaterTemplate), null, BindingMode.OneWay, null, OverviewItemsPropertyChanged);

        public ObservableCollection<CensusOverviewItem> OverviewItemsCollection 
        {
            get => (ObservableCollection<CensusOverviewItem>)GetValue(OverviewItemsProperty);
            set => SetValue(OverviewItemsProperty, value);
        }

        // When the value of property is changed
        private static void OverviewItemsPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Add the actual value to property of Repeater ItemsSource
            (bindable as CensusOverviewItemsRepeaterTemplate).GridView.ItemsSource = 
                newValue as ObservableCollection<CensusOverviewItem>;
        }
        #endregion //BINDABLE PROPERTIES


        #region CONSTRUCTORS

        public CensusOverviewItemsRepeaterTemplate()
        {
            // This must run first because it creates GridView, which the property-changed callback
            // writes to.
            InitializeComponent();
        }

        #endregion //CONSTRUCTORS
    }
}

/*
 * Connects a dashboard view to its DashboardViewModel. The constructor first gives the census and
 * labor grid columns their cell templates, then sets the BindingContext. On every activation it
 * registers ReactiveUI bindings. These bindings show or hide the error, loading, census and labor
 * sections, and feed the grids, overview repeaters, period pickers and trend charts. Four bindings
 * are two-way: refresh state, refresh command and both selected periods. Each binding is tied to
 * the activation's disposable, so it ends on deactivation. Two tap handlers reopen the period
 * pickers on the main thread.
 */
using System;
using System.Reactive.Disposables;
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Quavenor.ViewModels;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : ReactiveContentView<DashboardViewModel>
    {
        public Dashboard()
        {
            InitializeComponent();
            // The named columns and templates come into existence inside InitializeComponent, so
            // these assignments only work after it has run.
            PayorColumn.CellTemplate = PayorLabelTemplate;
            TotalCensusColumn.CellTemplate = TotalCensusLabelTemplate;
            // The lambda is a factory that runs whenever the grid builds a cell. Each variance
            // cell therefore gets content from its own new VarianceDataTemplate instead of sharing
            // one instance.
            PayerVarianceColumn.CellTemplate = new DataTemplate(() => new VarianceDataTemplate().LoadDataTemplate());
            CategoryColumn.CellTemplate = CategoryHeaderTemplate;
            ProductiveHppdColumn.CellTemplate = ProductiveHppdHeaderTemplate;
            YesterdayVarianceColumn.CellTemplate = CreateProductiveHppdVarianceTemplate();

            // This copies whatever ViewModel holds at construction time. A ViewModel assigned
            // later does not reach BindingContext through this line.
            BindingContext = ViewModel;
            // The callback runs on each activation. DisposeWith adds every binding to
            // disposableRegistration, which is disposed on deactivation, so repeated activations
            // do not stack duplicate subscriptions.
            this.WhenActivated(
                disposableRegistration =>
                {
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.NoDashboardAccess,
                            view => view.NoDashboardDataMessageTemplate.IsVisible)
                        .DisposeWith(disposableRegistration);

                    // IsDataLoaded passes through Util.ViewModelToViewConverterFunc. The
                    // indicator's visibility is that function's result, not the raw flag.
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.IsDataLoaded,
                            view => view.ActivityIndicator.IsVisible,
                            Util.ViewModelToViewConverterFunc)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.Error,
                            view => view.ErrorLayout.IsVisible)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.Success,
                            view => view.ScrollView.IsVisible)
                        .DisposeWith(disposableRegistration);

                    // Bind is two-way. A pull-to-refresh gesture writes IsRefreshing back to the
                    // view model, and the view model turning it off stops the spinner.
                    this
                        .Bind(
                            ViewModel,
                            vm => vm.IsRefreshing,
                            view => view.RefreshView.IsRefreshing)
                        .DisposeWith(disposableRegistration);

                    // The command is bound with two-way Bind, so a command the view already holds
                    // can also be written back to RefreshCommand.
                    this
                        .Bind(
                            ViewModel,
                            vm => vm.RefreshCommand,
                            view => view.RefreshView.Command)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.CensusSuccess,
                            view => view.CensusGrid.IsVisible)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.LaborSuccess,
                            view => view.LaborGrid.IsVisible)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.CensusTitleString,
                            view => view.CensusTitleLabel.Text)
                        .DisposeWith(disposableRegistration);

                    // The census summary goes to the repeater's OverviewItemsCollection rather
                    // than ItemsSource, because that is the property the repeater exposes for
                    // overview items.
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.CensusOverview,
                            view => view.CensusOverviewItemsRepeater.OverviewItemsCollection)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.CensusMetrics,
                            view => view.CensusMetrics.ItemsSource)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.CensusByPayerSelectedList,
                            view => view.PayerGrid.ItemsSource)
                        .DisposeWith(disposableRegistration);

                    // The same Periods collection also feeds LaborPeriodPicker below. The census
                    // and labor pickers still keep separate selections, so each section can be set
                    // to its own period.
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.Periods,
                            view => view.PeriodPicker.ItemsSource)
                        .DisposeWith(disposableRegistration);

                    // Two-way, so choosing a period in the picker sets SelectedPeriod, and a
                    // period set in code shows up as the picker's selected item.
                    this
                        .Bind(
                            ViewModel,
                            vm => vm.SelectedPeriod,
                            view => view.PeriodPicker.SelectedItem)
                        .DisposeWith(disposableRegistration);

                    // The expression is a property chain. ReactiveUI follows each link, so the
                    // chart updates when SelectedPeriodData is replaced or when its Series
                    // changes, as long as those links raise change notifications.
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.SelectedPeriodData.Series,
                            view => view.CensusTrendChart.ItemsSource)
                        .DisposeWith(disposableRegistration);

                    // Together with the MinValue binding below, this gives the census chart its
                    // axis range from the selected period's data.
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.SelectedPeriodData.MaxValue,
                            view => view.CensusTrendChart.MaxValue)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.SelectedPeriodData.MinValue,
                            view => view.CensusTrendChart.MinValue)
                        .DisposeWith(disposableRegistration);

                    // The census trend filter lists Payers, while the labor trend filter further
                    // down lists LaborCategories.
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.Payers,
                            view => view.CensusTrendPayerFilterRepeater.ItemsSource)
                        .DisposeWith(disposableRegistration);

                    // The grid's height comes from a value the view model computes. The grid does
                    // not size itself from its content through this binding.
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.PayerGridHeight,
                            view => view.PayerGrid.HeightRequest)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.LaborTitleString,
                            view => view.LaborTitleLabel.Text)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.LaborOverview,
                            view => view.LaborOverviewItemsRepeater.OverviewItemsCollection)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.LaborByCategorySelectedList,
                            view => view.LaborCategoryGrid.ItemsSource)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.Periods,
                            view => view.LaborPeriodPicker.ItemsSource)
                        .DisposeWith(disposableRegistration);

                    // The labor picker's own selection, kept apart from SelectedPeriod so changing
                    // one section's period leaves the other alone.
                    this
                        .Bind(
                            ViewModel,
                            vm => vm.LaborSelectedPeriod,
                            view => view.LaborPeriodPicker.SelectedItem)
                        .DisposeWith(disposableRegistration);

                    // Bound through LaborSelectedPeriodData, so the labor chart follows the labor
                    // picker rather than the census picker.
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.LaborSelectedPeriodData.Series,
                            view => view.LaborTrendChart.ItemsSource)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.LaborSelectedPeriodData.MaxValue,
                            view => view.LaborTrendChart.MaxValue)
                        .DisposeWith(disposableRegistration);

                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.LaborCategories,
                            view => view.LaborTrendPayerFilterRepeater.ItemsSource)
                        .DisposeWith(disposableRegistration);

                    // Same approach as PayerGridHeight: the labor category grid's height request
                    // is taken from the view model.
                    this
                        .OneWayBind(
                            ViewModel,
                            vm => vm.LaborCategoryGridHeight,
                            view => view.LaborCategoryGrid.HeightRequest)
                        .DisposeWith(disposableRegistration);
                });
        }

        /// <summary>
        /// Handles a tap on the census period picker area by putting focus on the picker. The work
        /// is queued on the main thread because focus changes are UI operations.
        /// </summary>
        private void PeriodPickerTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                // If the picker is already focused, unfocusing it first makes the following Focus
                // call a fresh change of focus instead of a call on a control that already has
                // focus.
                if (PeriodPicker.IsFocused)
                {
                    PeriodPicker.Unfocus();
                }

                PeriodPicker.Focus();
            });
        }

        /// <summary>
        /// Mirrors PeriodPickerTapped for the labor picker, running the same unfocus-then-focus
        /// sequence on the main thread.
        /// </summary>
        private void LaborPeriodPickerTapped(object sender, EventArgs e)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                if (LaborPeriodPicker.IsFocused)
                {
                    LaborPeriodPicker.Unfocus();
                }

                LaborPeriodPicker.Focus();
            });
        }
    }
}

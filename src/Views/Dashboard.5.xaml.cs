using System;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Reactive.Threading.Tasks;
using Quavenor.Models;
using Quavenor.ViewModels;
using Syncfusion.SfAutoComplete.XForms;
using ReactiveUI;
using Microcharts.Forms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Quavenor.Controls;
using System.Reactive;
using Prism.Navigation;
using System.Collections.Generic;

namespace Quavenor.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class Dashboard : ReactiveContentView<DashboardViewModel>
    {
        public Dashboard()
        {
            InitializeComponent();

            this.WhenActivated(disposables =>
            {
                var viewModel = ViewModel;

                viewModel.DashboardFilterControl = DashboardFilter;
                // This resets the chart period to 0 on every activation.
                viewModel.ChartPeriod = 0;

                this.OneWayBind(
                    this.ViewModel,
                    viewModel => viewModel.ChartData,
                    view => view.chart.Chart)
                    .DisposeWith(disposables);

                // Sets the chart directly so it has data at once, before the one-way binding above
                // next pushes a change.
                chart.Chart = viewModel.ChartData;

                // This only stores the action; the target binding is created each time
                // DataUpdateAction is invoked. Every call adds another binding to disposables.
                this.ViewModel.DataUpdateAction = () =>
                this.OneWayBind(
                    this.ViewModel,
                    viewModel => viewModel.SelectedTargetViewData,
                    view => view.TargetsActualLabel.TargetSelectedView.ItemsSource)
                    .DisposeWith(disposables);


                legendsTemplate.ItemsSource = viewModel.WidgetItems;
                TargetsActualLabel.TargetsItems = viewModel.TargetsData;
                TargetsLabel.TargetView.ItemsSource = viewModel.TargetsData;

                // The filter lists must hold enough entries at activation: spnDateRange needs
                // indexes 0 to 2, and leBudgetGroup and leRateDateRange need index 0. Otherwise
                // the lambda throws inside FromAsync and the Catch shows the alert.
                Observable.FromAsync(() => Models.Services.Api.GetVarianceFromBudgetProductiveHPPD(
                    this.ViewModel.DashboardFilterData.spnDateRange[0].value, this.ViewModel.DashboardFilterData.leBudgetGroup[0],
                    this.ViewModel.DashboardFilterData.spnDateRange[2].value, this.ViewModel.DashboardFilterData.leRateDateRange[0],
                    this.ViewModel.DashboardFilterData.spnDateRange[1].value, this.ViewModel.DashboardFilterData.spnDateRange[0].value,
                    this.ViewModel.DashboardFilterData.leProperty.Where(x => x.IsChecked == true).Select(x => x.Value).ToList(),
                    this.ViewModel.DashboardFilterData.leSector.Where(x => x.IsChecked == true).Select(x => x.Value).ToList(),
                    this.ViewModel.DashboardFilterData.leCostCenterType.Where(x => x.IsChecked == true).Select(x => x.Value).ToList()))
                    

                    .Catch((Exception ex) =>
                    {
                        // The alert task is not awaited. The catch replaces the failure with an
                        // empty list, so the subscriber still runs and shows "0.0".
                        this.ViewModel.PageDialogService.DisplayAlertAsync(Resources.Strings.Error, ex.Message, Resources.Strings.OK);
                        return Observable.Return(new List<VarianceBudgetProductiveHPPD>());
                    })

                    .Subscribe(x =>
                    {
                        // An empty or null reply, or a Variance whose string form is empty, shows
                        // "0.0". Only the first element of the list is ever read.
                        if (x == null || x.Count == 0 || Convert.ToString(x[0].Variance) == "")
                        {
                            budgetVarianceLabelActual.Text = "0.0";

                        }
                        else
                        {
                            var varianceText = Convert.ToString(x[0].Variance);
                            var dotIndex = varianceText.IndexOf('.');
                            // Truncates the string rather than rounding, keeping at most one digit
                            // after the dot: "12.37" gives "12.3", "-0.99" gives "-0.9", and "5."
                            // gives "5.". A value without a dot, such as "7", is shown as it
                            // stands.
                            var temp = dotIndex < 0 ? varianceText : varianceText.Substring(0, Math.Min(dotIndex + 2, varianceText.Length));
                            budgetVarianceLabelActual.Text = temp;
                        }


                    });



                // This repeats the request above with the same arguments, only to supply
                // budgetData's binding context. An empty reply sets the context to null.
                Observable.FromAsync(() => Models.Services.Api.GetVarianceFromBudgetProductiveHPPD(
                    this.ViewModel.DashboardFilterData.spnDateRange[0].value, this.ViewModel.DashboardFilterData.leBudgetGroup[0],
                    this.ViewModel.DashboardFilterData.spnDateRange[2].value, this.ViewModel.DashboardFilterData.leRateDateRange[0],
                    this.ViewModel.DashboardFilterData.spnDateRange[1].value, this.ViewModel.DashboardFilterData.spnDateRange[0].value,
                    this.ViewModel.DashboardFilterData.leProperty.Where(x => x.IsChecked == true).Select(x => x.Value).ToList(),
                    this.ViewModel.DashboardFilterData.leSector.Where(x => x.IsChecked == true).Select(x => x.Value).ToList(),
                    this.ViewModel.DashboardFilterData.leCostCenterType.Where(x => x.IsChecked == true).Select(x => x.Value).ToList()))
                    
                    .Catch((Exception ex) =>
                    {
                        this.ViewModel.PageDialogService.DisplayAlertAsync(Resources.Strings.Error, ex.Message, Resources.Strings.OK);
                        return Observable.Return(new List<VarianceBudgetProductiveHPPD>());
                    }).Subscribe(x =>
                    {
                        budgetData.BindingContext = x != null && x.Count > 0 ? x[0] : null;
                    });


            });
        }


    }
}

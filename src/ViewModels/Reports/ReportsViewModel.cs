/*
 * Shows the report tiles for one module and opens a report page when a tile is tapped. Initialize
 * sets Module from the navigation parameters. Two subscriptions on Module then reload Reports from
 * the report modules service and derive Title. A tapped tile's title text picks the page to open,
 * and exceptions raised by the command are sent to the analytics service with a fixed message.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DynamicData;
using Prism.Common;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;
using Quavenor.Models;
using Quavenor.Services;
using ReactiveUI;
using System.Reactive.Linq;

namespace Quavenor.ViewModels.Reports
{
	public class ReportsViewModel : NavigationViewModelBase
	{
		[Reactive] public ObservableCollection<ReportTileData> Reports { get; set; } = new ObservableCollection<ReportTileData>();

		public ReactiveUI.ReactiveCommand<object, INavigationResult> TapCommand { get; set; }

        public IAppCenterService AppCenterService { get; }
		public IUserService UserService { get; }


		[Reactive] public bool NoReports { get; set; } = false;


		// ============================================
		// Observable properties
		// ============================================

		[Reactive] public string Module { get; set; }

		[ObservableAsProperty]
		public string Title { get; }


		// ============================================
		// Injected services
		// ============================================

		INavigationService NavigationService { get; }

		IReportModulesService ReportModulesService { get; }


		public ReportsViewModel(
			INavigationService navigationService,
			IAppCenterService appCenterService,
			IUserService userService,
			IReportModulesService reportModulesService
		)
		{
			AppCenterService = appCenterService;

            NavigationService = navigationService;

			UserService = userService;

			ReportModulesService = reportModulesService;

			SetUpCommands();

			SetUpObservables();
		}

		void SetUpCommands()
		{
			TapCommand = ReactiveCommand.CreateFromTask<object, INavigationResult>(s =>
			{
				// The parameter is cast to ReportTileData, so tiles must carry that type. Titles
				// must match the upper-case strings below exactly. For example, a title of
				// "Admissions" falls to the default case and no page opens.
				var module = ((ReportTileData)s).Title;

				switch (module)
				{
					case "DAILY CENSUS":
						return NavigationService.NavigateAsync("ReportDailyCensus");

					case "ADMISSIONS":
						return NavigationService.NavigateAsync("ReportAdmissions");

					case "DISCHARGES":
						return NavigationService.NavigateAsync("ReportDischarges");

					case "O2 SATS":
						return NavigationService.NavigateAsync("ReportO2Sats");

					case "DAILY LABOR":
						return NavigationService.NavigateAsync("ReportDailyLabor");

					case "TEMPS":
						return NavigationService.NavigateAsync("ReportTemps");

					case "CRITICAL LABS":
						return NavigationService.NavigateAsync("ReportCriticalLabs");

					case "ABNORMAL VITALS":
						return NavigationService.NavigateAsync("ReportAbnormalVitals");

					case "HOSPITAL TRANSFERS":
						return NavigationService.NavigateAsync("ReportHospitalTransfers");

					default:
						{
							return null;
						}
				}
			});

			TapCommand
				.ThrownExceptions
				.Subscribe(ex =>
				{
					AppCenterService.TrackError(ex, new System.Collections.Generic.Dictionary<string, string> { { "Message", "Failed to load report" } });
				});
		}

		void SetUpObservables()
		{
			// Both pipelines ignore null or empty values, so setting Module to empty leaves the
			// previous tiles and title in place.
			this.WhenAnyValue(vm => vm.Module)
				.Where(module => !string.IsNullOrEmpty(module))
				.Do(LoadData)
				.Subscribe();

			this.WhenAnyValue(vm => vm.Module)
				.Where(module => !string.IsNullOrEmpty(module))
				.Select(x => x + " Reports")
				.ToPropertyEx(this, vm => vm.Title);
		}

		void LoadData(string module)
		{
			// Clearing first keeps the previous module's tiles out of the list. NoReports is
			// computed after adding, so it reflects the new count.
			Reports.Clear();

			var reports = ReportModulesService.GetReportsForModule(module);
			Reports.AddRange(reports);

			NoReports = Reports.Count == 0;
		}

		public override void Initialize(INavigationParameters parameters)
		{
			var mode = parameters.GetNavigationMode();
			// Returning to this page keeps the current Module, so the tiles are not reloaded and
			// Module is not reset.
			if (mode == NavigationMode.Back) { return; }

			Module = parameters.GetValue<string>("Module");
		}

		public override void OnNavigatedTo(INavigationParameters parameters)
		{
			// Module can still be null here if no "Module" parameter was passed.
			AppCenterService.TrackEvent("Tabs - Report Modules - Reports Screen", new System.Collections.Generic.Dictionary<string, string> { { "Module", Module } });
		}
	}
}

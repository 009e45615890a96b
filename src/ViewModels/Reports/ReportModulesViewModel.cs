/*
 * Builds the list of report module tiles for the current user and opens the reports page for a
 * tapped tile. The constructor stores the services, creates the tap command and then calls
 * LoadData once. LoadData adds one tile for each data model the user has, with a report count from
 * the report modules service, and sets NoReportModules when no tile was added. Navigation failures
 * are sent to the app center service.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using MoreLinq.Extensions;
using Quavenor.Models;
using Quavenor.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Quavenor.ViewModels.Reports
{
    public class ReportModulesViewModel : ViewModelBase
    {
        private INavigationService NavigationService { get; }
        private IReportModulesService ReportModulesService { get; }
        /// <summary>
        /// The list is created once in the constructor and then filled in place by LoadData.
        /// </summary>
        [Reactive] public List<ReportModuleTileData> ReportModules { get; set; }
        public ReactiveCommand<object, INavigationResult> TapCommand { get; }
        public IAppCenterService AppCenterService { get; }
        public IUserService UserService { get; }
        [Reactive] public bool NoReportModules { get; set; }

        public ReportModulesViewModel(INavigationService navigationService, IAppCenterService appCenterService, IUserService userService, IReportModulesService reportModulesService)
        {
            ReportModules = new List<ReportModuleTileData>();

            AppCenterService = appCenterService;
            NavigationService = navigationService;
            UserService = userService;
            ReportModulesService = reportModulesService;

            // The tapped tile's Title becomes the "Module" navigation parameter, so the Reports
            // page gets the tile name, such as "Staffing", and not the model name.
            TapCommand = ReactiveCommand.CreateFromTask<object, INavigationResult>(s =>
            {
                var item = (ReportModuleTileData)s;
                return NavigationService.NavigateAsync("Reports", new NavigationParameters
                {
                    { "Module", item.Title }
                });
            });

            // Observing ThrownExceptions lets ReactiveUI report command failures here instead of
            // passing them to its default exception handler.
            TapCommand.ThrownExceptions.Subscribe(ex => AppCenterService.TrackError(ex,
                new Dictionary<string, string>
                {
                    { "Message", "Failed to load report" }
                }));

            // Tiles are built only here, so changes to the user's models after construction don't
            // show until a new instance is created.
            LoadData();
        }

        private void LoadData()
        {
            if (UserService.HasCensusModel())
            {
                ReportModules.Add(new ReportModuleTileData("Census", ReportModulesService.GetReportCountForModule("Census"), QuavenorIconsFont.Census));
            }
            if (UserService.HasPayrollModel())
            {
                // The payroll model produces the tile titled "Staffing", and that title is also
                // the key used for the report count.
                ReportModules.Add(new ReportModuleTileData("Staffing", ReportModulesService.GetReportCountForModule("Staffing"), QuavenorIconsFont.Staffing));
            }
            if (UserService.HasClinicalModel())
            {
                ReportModules.Add(new ReportModuleTileData("Clinical", ReportModulesService.GetReportCountForModule("Clinical"), QuavenorIconsFont.Clinical));
            }

            // A user with only the census and clinical models gets two tiles (Census, then
            // Clinical), so this is false; a user with none of the three gets an empty list and
            // true.
            NoReportModules = ReportModules.Count == 0;
        }
    }
}

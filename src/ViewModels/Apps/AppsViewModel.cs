/*
 * Builds the fixed list of app tiles, colours each tile by its position, and navigates when a tile
 * is tapped. The tap handler chooses the page by the tile's title. Failures raised by the tap
 * command are reported to App Center.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using DynamicData;
using Prism.Navigation;
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.Services;
using System.Reactive.Linq;
using Quavenor.Rest.Dto;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Quavenor.ViewModels.Apps
{
    public class AppsViewModel : ViewModelBase
    {
        private INavigationService NavigationService { get; }
         public IAppCenterService AppCenterService { get; }

         [Reactive] public ObservableCollection<ReportTileData> Apps { get; set; } =
             new ObservableCollection<ReportTileData>();

         public ReactiveCommand<object, INavigationResult> TapCommand { get; set; }

         [Reactive] public bool NoApps { get; set; }

         public AppsViewModel(INavigationService navigationService,
             IAppCenterService appCenterService)
         {
             NavigationService = navigationService;
             AppCenterService = appCenterService;
             SetUpCommands();
             LoadData();
         }

         private void LoadData()
         {
             Apps.Clear();
             Apps.AddRange(GetAppsList());
             // NoApps is true only when the list is empty. With the two tiles built by
             // GetAppsList, it is false.
             NoApps = Apps.Count == 0;
         }

         private void SetUpCommands()
         {
             TapCommand =
                 ReactiveCommand.CreateFromTask<object, INavigationResult>(s =>
                 {
                     // If the parameter is not a ReportTileData, the cast throws
                     // InvalidCastException, which surfaces through ThrownExceptions.
                     var item = (ReportTileData) s;
                     // Titles must match the strings given in GetAppsList exactly, including case.
                     switch (item.Title)
                     {
                         case "RESIDENT LOOKUP":
                             return NavigationService.NavigateAsync("AppResidentLookup");
                         case "PROGRESS NOTES LOOKUP":
                           return NavigationService.NavigateAsync("AppProgressNotesLookup");
                     }

                     return null;
                 });
             
             // Subscribing here means command errors are reported to App Center instead of going
             // to ReactiveUI's default exception handler.
             TapCommand.ThrownExceptions.Subscribe(ex =>
             {
                 AppCenterService.TrackError(ex, new Dictionary<string, string>
                 {
                     {"Message", "Failed to load app"}
                 });
             });
         }

         public static IEnumerable<ReportTileData> GetAppsList()
         {
             var tiles = new List<ReportTileData>();
             var residentLookup = new ReportTileData("RESIDENT LOOKUP", 0, QuavenorIconsFont.ResidentLookup);
             var progressNotesLookup = new ReportTileData("PROGRESS NOTES LOOKUP", 0, QuavenorIconsFont.ProgressNotesLookup);
             tiles.AddRange(new[]
             {
                residentLookup,
                progressNotesLookup
             });

             // The colour depends only on the index, so the first tile gets GetColorByLocation(0)
             // and the second gets GetColorByLocation(1). Reordering the tiles changes their
             // colours.
             for (var j = 0; j < tiles.Count; j++)
             {
                 tiles[j].BackgroundColor = Util.GetColorByLocation(j);
             }

             return tiles;
         }
    }
}

/*
 * Shows one progress note that arrives through navigation parameters and derives a title and a
 * success flag from it. Initialize reads the note under the "ProgressNoteId" key and sets Error
 * when no note comes back. The observables wired in the constructor then react to a non-null note
 * by building Title and setting IsDataLoaded. Success combines IsDataLoaded and Error.
 * OnNavigatedTo logs an analytics event carrying the note's id.
 */
#nullable enable
using System.Linq;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Xamarin.Forms.Xaml;

namespace Quavenor.ViewModels
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ProgressNoteDetailViewModel : NavigationViewModelBase
    {
        private IAppCenterService AppCenterService { get; }

        [Reactive] public ProgressNoteDto? ProgressNote { get; set; }
        [ObservableAsProperty] public string? Title { get; }
        [Reactive] public bool Error { get; private set; }
        [ObservableAsProperty] public bool Success { get; }
        [Reactive] public bool IsDataLoaded { get; set; }
        
        public ProgressNoteDetailViewModel(IAppCenterService appCenterService)
        {
            AppCenterService = appCenterService;
            
            SetUpObservables();
        }
        
        
        #region Helpers
        
         private void SetUpObservables()
         {
             // Null notes are filtered out, so Title stays null until a note is set. For example,
             // resident names "Ana" and "Ruiz" give "Ana Ruiz - Progress Note".
             this.WhenAnyValue(vm => vm.ProgressNote)
                 .Where(progressNote => progressNote != null)
                 .Select(progressNote => $"{progressNote!.ResidentFirstName} {progressNote.ResidentLastName} - Progress Note")
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .ToPropertyEx(this, vm => vm.Title);

             // IsDataLoaded only ever becomes true here. Setting ProgressNote back to null does
             // not reset it.
             this.WhenAnyValue(vm => vm.ProgressNote)
                 .Where(progressNote => progressNote != null)
                 .Do(_ => IsDataLoaded = true)
                 .Subscribe();

             // Success needs a note loaded and no error, so it starts false.
             this.WhenAnyValue(vm => vm.IsDataLoaded, vm => vm.Error, (isDataLoaded, error) => isDataLoaded && !error)
                 .ObserveOn(RxApp.MainThreadScheduler)
                 .ToPropertyEx(this, vm => vm.Success);
         }

         public override void OnNavigatedTo(INavigationParameters parameters)
         {
             // If no note is set when this runs, the id is sent as an empty string.
             AppCenterService.TrackEvent("Progress Note Detail Screen", new Dictionary<string, string>()
             {
                 { "Progress Note Id", ProgressNote?.ProgressNoteId ?? string.Empty }
             });
        }
         
        public override void Initialize(INavigationParameters parameters)
         {
             // When the parameter yields no note, ProgressNote stays null and Success can never
             // become true.
             ProgressNote = (ProgressNoteDto?)parameters.GetValue<ProgressNoteDto>("ProgressNoteId");

             // Error is only ever set to true, never cleared, so a later note would still leave
             // Success false.
             if (ProgressNote == null) Error = true;
         }
         
        #endregion
    }
}

/*
 * Lets the user tick a subset of a list of MultiSelectItem entries and sends the ticked state back
 * to the previous page. On a new navigation it reads the list from one of two parameter keys,
 * remembers which key was used, keeps the incoming items as the original, and builds a working
 * collection of fresh copies. Clear rebuilds the working list from the original, while Apply and a
 * downward swipe go back with the working items under the key they came in with. AllIsChecked
 * tracks whether every item is ticked, and the Skip flag stops the select-all command and the
 * recount from running inside each other.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reactive.Linq;
using System.Windows.Input;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Prism.Commands;
using Prism.Navigation;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Quavenor.ViewModels
{
    public class MultiSelectViewModel : NavigationViewModelBase
    {
        private readonly INavigationService NavigationService;
        private readonly IFacilitiesService FacilitiesService;
        private readonly IAppCenterService AppCenterService;
        /// <summary>
        /// Chooses the key Apply returns under: true sends the note-types key, while false (the
        /// default) sends the vital-types key.
        /// </summary>
        private bool _returnNoteTypes;
        private bool _returnVitalTypes;

        public MultiSelectViewModel(INavigationService navigationService,
                                    IHttpClientService httpClientService,
                                    IFacilitiesService facilitiesService,
                                    IAppCenterService appCenterService)
        {
            FacilitiesService = facilitiesService;
            AppCenterService = appCenterService;
            NavigationService = navigationService;
        }

        public DelegateCommand NavigateBackCommand => new DelegateCommand(OnNavigateBackCommandExecuted);
        public DelegateCommand ClearCommand => new DelegateCommand(OnClearCommandExecute);
        public DelegateCommand ResetAllIsCheckedCommand => new DelegateCommand(OnResetAllIsCheckedCommandExecute);
        /// <summary>
        /// The command parameter is cast straight to bool, so a parameter of any other type throws.
        /// </summary>
        public ICommand AllIsCheckedCommand => new Command(o => OnAllIsCheckedCommandExecute((bool) o));
        public ICommand ApplyCommand => new Command(OnApplyCommandExecuted);
        public DelegateCommand<string> SwipeCommand => new DelegateCommand<string>(OnSwipeCommandExecuted);

        private async void OnApplyCommandExecuted()
        {
            // With nothing ticked there is no navigation at all, and because Any is false on an
            // empty list, Apply never goes back from an empty list.
            if (!MultiSelectItems.Any(x => x.IsChecked))
                return;

            // ToArray passes a new array of the working items, so later changes to the
            // MultiSelectItems collection don't reach the receiving page.
            await NavigationService.GoBackAsync(
                new NavigationParameters
                {
                    {
                        _returnNoteTypes ? "MultiSelectListNoteTypes" : "MultiSelectListVitalTypes",
                        MultiSelectItems.ToArray()
                    }
                }, true);
        }

        private void OnClearCommandExecute()
        {
            ResetList();
        }

        private void OnResetAllIsCheckedCommandExecute()
        {
            // Skip is true while the select-all command or this recount is already changing state,
            // and returning here stops one from re-entering the other.
            if (Skip)
                return;

            Skip = true;
            // Setting AllIsChecked may make bound controls invoke the select-all command; because
            // Skip is set, that command returns at once instead of rebuilding the list.
            AllIsChecked = MultiSelectItems.All(x => x.IsChecked);
            Skip = false;
        }

        private void OnAllIsCheckedCommandExecute(bool isChecked)
        {
            if (Skip)
                return;

            Skip = true;
            // Every item is replaced by a new one with the same Text and the given state, and then
            // a whole new collection is swapped in. Example: [A ticked, B unticked] with isChecked
            // false becomes [A unticked, B unticked].
            var newList = MultiSelectItems.Select(x => new MultiSelectItem(x.Text, isChecked)).ToList();

            MultiSelectItems = new ObservableCollection<MultiSelectItem>(newList);
            Skip = false;
        }

        [Reactive] public ObservableCollection<MultiSelectItem> MultiSelectItems { get; set; }

        [Reactive] public bool AllIsChecked { get; set; }

        [Reactive] private bool Skip { get; set; }

        private IEnumerable<MultiSelectItem> OriginalMultiSelectItems { get; set; }

        private void ResetList()
        {
            // Each original is copied into a new MultiSelectItem, so ticking items in the working
            // list never changes the objects held in OriginalMultiSelectItems.
            MultiSelectItems = new ObservableCollection<MultiSelectItem>(OriginalMultiSelectItems
                               .Select(x => new MultiSelectItem(x.Text, x.IsChecked)));

            SetAllIsChecked(); // also, notifies property
        }

        private void SetAllIsChecked()
        {
            // All returns true for an empty list, so an empty list shows as all checked.
            AllIsChecked = MultiSelectItems.All(x => x.IsChecked);
        }

        private async void OnNavigateBackCommandExecuted()
        {
            await NavigationService.GoBackAsync();
        }

        private async void OnSwipeCommandExecuted(string direction)
        {
            // Only the exact, case-sensitive string "Down" applies, and other directions do
            // nothing. Apply runs without being awaited.
            if (direction == "Down") OnApplyCommandExecuted();
        }

        public override void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            var navigationMode = parameters.GetNavigationMode();
            switch (navigationMode)
            {
                case NavigationMode.New:
                {
                    IEnumerable<MultiSelectItem> multiSelectItems = null;

                    // The note-types key is checked first, so if both keys are present the
                    // note-types list is used and the vital-types one is ignored.
                    if (parameters.ContainsKey("MultiSelectListNoteTypes"))
                    {
                        // This cast throws if the value isn't an IEnumerable<MultiSelectItem>.
                        multiSelectItems = (IEnumerable<MultiSelectItem>) parameters["MultiSelectListNoteTypes"];
                        _returnNoteTypes = true;
                    }
                    else if (parameters.ContainsKey("MultiSelectListVitalTypes"))
                    {
                        multiSelectItems = (IEnumerable<MultiSelectItem>) parameters["MultiSelectListVitalTypes"];
                        _returnVitalTypes = true;
                    }

                    // When neither key is present the method returns before anything is set, and
                    // MultiSelectItems stays unset.
                    if (multiSelectItems == null) return;
                    // Kept as the source that Clear restores from.
                    OriginalMultiSelectItems = multiSelectItems;
                    ResetList(); // also, notifies property

                    break;
                }
                // Coming back to this page leaves the current working list and its ticks as they
                // are.
                case NavigationMode.Back:
                    break;
                // Any other navigation mode throws.
                default: throw new ArgumentOutOfRangeException();
            }
        }
    }
}

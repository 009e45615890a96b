/*
 * Sends analytics events from the tabs screen. One event fires when the screen is navigated to,
 * and another fires on each tab selection, named after the selected tab's content.
 */
using Quavenor.Services;
using Prism.Navigation;
using ReactiveUI;
using System.Reactive;
using System.Windows.Input;
using Quavenor.Helpers;
using Xamarin.Forms;
using UXDivers.Grial;
using System;
using System.Linq;
using Xamarin.Essentials;

namespace Quavenor.ViewModels
{
    public class TabsViewModel : NavigationViewModelBase
    {
        private IAppCenterService AppCenterService { get; }
        public ICommand TabSelectedCommand { get; }

        public TabsViewModel(IAppCenterService appCenterService)
        {
            AppCenterService = appCenterService;

            // The parameter is cast with as, so anything other than a TabItem arrives as null.
            TabSelectedCommand = new Command(x => ExecuteTabSelectedCommand(x as TabItem));

        }

        private void ExecuteTabSelectedCommand(TabItem tab)
        {
            // The name takes the last dot-separated part of the content's text. For example,
            // "Quavenor.Views.HomePage" gives "Tabs - HomePage", and text without dots is used
            // whole.
            AppCenterService.TrackEvent($"Tabs - {tab.Content.ToString().Split('.').Last()}");
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppCenterService.TrackEvent("Tabs Screen");
        }
    }
}

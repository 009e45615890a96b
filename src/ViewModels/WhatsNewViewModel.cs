/*
 * Downloads the mobile changelog when the view model is constructed and exposes it as HtmlString
 * for display, falling back to a fixed error message. SetUpCommands has to run before LoadData,
 * because LoadData executes the command that SetUpCommands creates. Arriving on the page records a
 * tracking event through the app-center service.
 */
using System;
using System.IO;
using System.Reactive;
using System.Reactive.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using Quavenor.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Quavenor.ViewModels
{
    public class WhatsNewViewModel : NavigationViewModelBase
    {
        /// <summary>
        /// Shown whenever the changelog can't be fetched or processed.
        /// </summary>
        private const string Error = "Error loading changelog";

        public WhatsNewViewModel(IAppCenterService appCenterService, IHttpClientService httpClientService)
        {
            AppCenterService = appCenterService;
            HttpClientService = httpClientService;

            SetUpCommands();
            LoadData(); // also, notifies property
        }

        public IAppCenterService AppCenterService { get; }

        private IHttpClientService HttpClientService { get; }

        private ReactiveCommand<Unit, Unit> GetChangelogCommand { get; set; }

        [Reactive] public string HtmlString { get; set; }

        private void SetUpCommands()
        {
            GetChangelogCommand = ReactiveCommand.Create(() =>
            {
                var response = HttpClientService.Rest().GetMobileChangelog().Wait();
                var changelog = response.IsSuccessStatusCode ? response.Content : Error ;
                // Strips double quotes from both ends, then Regex.Unescape turns escape sequences
                // into characters. For example, a body whose text is <p>A</p> followed by a
                // literal backslash and n becomes <p>A</p> followed by a real newline. A null body
                // shows Error.
                HtmlString = Regex.Unescape(changelog?.Trim('\"') ?? Error);
            });

            // Exceptions from the request or from Unescape arrive here and display Error.
            GetChangelogCommand.ThrownExceptions.Subscribe(exception => { HtmlString = Error; });
        }

        private void LoadData()
        {
            // The command runs only once the observable returned by Execute is subscribed.
            GetChangelogCommand.Execute().Subscribe();
        }

        private void LoadDataFromLocalFileForDebug()
        {
            var assembly = typeof(AppSettingsManager).GetTypeInfo().Assembly;
            var stream = assembly.GetManifestResourceStream(@"Quavenor.whatsnew.html");
            if (stream != null)
                using (var reader = new StreamReader(stream))
                {
                    HtmlString = reader.ReadToEnd();
                }
            else
                HtmlString = "Error loading local html file";
        }

        public override void OnNavigatedTo(INavigationParameters parameters)
        {
            AppCenterService.TrackEvent("Tabs - Settings - What's New");
        }
    }
}

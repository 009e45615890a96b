/*
 * Fetches a validation result for the tenant and the current user's permissions through the REST
 * client, and shows only the permissions flagged for mobile. GetValidateCommand makes both calls,
 * and its results go into Validate and into the permission SourceList that feeds the bound
 * Permissions view. Any exception the command throws is stored as text in Error. ValidateString
 * and ErrorString add fixed prefixes to those two values for display.
 */
using System;
using System.Collections.ObjectModel;
using System.Reactive;
using System.Reactive.Linq;
using DynamicData;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Prism.Navigation;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;

namespace Quavenor.ViewModels
{
    public class ValidateViewModel : ViewModelBase
    {
        private readonly ReadOnlyObservableCollection<PermissionDto> _permissionsList;
        /// <summary>
        /// Writable source behind Permissions; only the command's Edit call changes it.
        /// </summary>
        private SourceList<PermissionDto> _permissions = new SourceList<PermissionDto>();

        public ValidateViewModel(INavigationService navigationService,
                                 IHttpClientService httpClientService)
        {
            NavigationService = navigationService;
            HttpClientService = httpClientService;


            // Keeps only the entries whose ShowOnMobile is true and binds them to
            // _permissionsList, which updates whenever the source list changes.
            _permissions.Connect()
                        .Filter(permission => permission.ShowOnMobile)
                        .Bind(out _permissionsList)
                        .Subscribe();

            GetValidateCommand = ReactiveCommand.Create(() =>
            {
                // Wait blocks the calling thread until the observable's last response arrives, and
                // a failed status leaves Validate null.
                var getValidateResponse = HttpClientService.Rest().Validate(App.TenantId).Wait();
                Validate = getValidateResponse.IsSuccessStatusCode ? getValidateResponse.Content : null;

                // Runs after the validate call whatever its outcome; a failed status keeps the
                // earlier permissions in place.
                var getPermissionsResponse = HttpClientService.Rest().GetPermissions(App.Username).Wait();
                // Permissions replace those of an earlier run.
                if (getPermissionsResponse.IsSuccessStatusCode) _permissions.Edit(list => { list.Clear(); list.AddRange(getPermissionsResponse.Content); });
            });

            GetValidateCommand.ThrownExceptions.Subscribe(exception =>
            {
                // Stores the full exception text, and a later successful run does not clear it.
                Error = exception.ToString();
            });

            // A null Validate still yields text, the bare prefix "Validate: ", so that prefix is
            // the initial value; ErrorString starts the same way with "Error: ".
            this.WhenAnyValue(vm => vm.Validate)
                .Select(x => "Validate: " + x)
                .ToPropertyEx(this, vm => vm.ValidateString);

            this.WhenAnyValue(vm => vm.Error)
                .Select(x => "Error: " + x)
                .ToPropertyEx(this, vm => vm.ErrorString);
        }

        private INavigationService NavigationService { get; }

        private IHttpClientService HttpClientService { get; }

        [Reactive] private string Validate { get; set; }

        public string ValidateString { [ObservableAsProperty] get; }

        [Reactive] private string Error { get; set; }

        public string ErrorString { [ObservableAsProperty] get; }

        public ReactiveCommand<Unit, Unit> GetValidateCommand { get; }

        public ReadOnlyObservableCollection<PermissionDto> Permissions => _permissionsList;
    }
}

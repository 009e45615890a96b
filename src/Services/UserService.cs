/*
 * Holds the user's models and permissions from the user-info endpoint and answers module-access
 * checks against them. LoadUserAwait replaces both lists and stores the client code in App. The
 * Has…Model methods read the lists, so they return false until a load succeeds. LoadUserAwait
 * returns the user DTO but does not assign UserItem, which callers set through its property.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using Quavenor.Helpers;
using Quavenor.Rest.Dto;

namespace Quavenor.Services
{
    public class UserService : IUserService
    {
        private IAppCenterService AppCenterService { get; }
        private IHttpClientService HttpClientService { get; }
        public UserDto UserItem { get; set; } = null;
        /// <summary>
        /// Starts empty rather than null, so the model checks return false before any load instead
        /// of throwing.
        /// </summary>
        private List<string> _userModels = new List<string>();
        private List<string> _userPermissions = new List<string>();

        public UserService(IAppCenterService appCenterService, IHttpClientService httpClientService)
        {
            AppCenterService = appCenterService;
            HttpClientService = httpClientService;
        }

        public UserDto GetUser()
        {
            return UserItem;
        }

        /// <summary>
        /// Clears only UserItem. The model and permission lists keep their last loaded values.
        /// </summary>
        public void ClearItem()
        {
            UserItem = null;
        }

        public List<string> GetUserModels()
        {
            return _userModels;
        }

        public List<string> GetUserPermissions()
        {
            return _userPermissions;
        }

        public bool HasCensusModel()
        {
            return _userModels.Contains(Const.CensusModel);
        }

        public bool HasPayrollModel()
        {
            return _userModels.Contains(Const.PayrollModel);
        }

        public bool HasClinicalModel()
        {
            return _userModels.Contains(Const.ClinicalModel);
        }

        /// <summary>
        /// Wait blocks the calling thread until the observable completes and returns its last
        /// value. An unsuccessful status or null content returns null without logging. A
        /// Refit.ApiException is logged to App Center and rethrown.
        /// </summary>
        public UserDto LoadUserAwait()
        {
            var properties = new Dictionary<string, string> {
                { "Message", "No User info" }
            };
            
            try
            {
                var response = HttpClientService.Rest().GetUserInfo().Wait();
                if (response.IsSuccessStatusCode && response.Content != null)
                {
                    App.ClientCode = response.Content.Client;
                    _userModels = response.Content.Models;
                    _userPermissions = response.Content.Permissions;
                    return response.Content;
                }
            }
            catch (Refit.ApiException e)
            {
                AppCenterService.TrackError(e, properties);
                throw;
            }

            return null;
        }
    }
}

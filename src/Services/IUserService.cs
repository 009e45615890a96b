/*
 * Contract for the user record, the user's models and permissions as string lists, and yes/no
 * checks for the census, payroll and clinical models.
 */
using System.Collections.Generic;
using System.Reactive.Subjects;
using Quavenor.Rest.Dto;

namespace Quavenor.Services
{
    public interface IUserService
    {
        UserDto LoadUserAwait();

        UserDto GetUser();

        UserDto UserItem { get; set; }
        void ClearItem();
        List<string> GetUserModels();
        List<string> GetUserPermissions();
        bool HasCensusModel();
        bool HasPayrollModel();
        bool HasClinicalModel();
    }
}

/*
 * Declares an empty view model that adds only a parameterless constructor to ViewModelBase.
 */
namespace Quavenor.ViewModels
{
    public class NotificationsViewModel : ViewModelBase
    {
        public NotificationsViewModel()
        {
        }
    }
}

/*
 * Shared base that gives subclasses ReactiveObject's property-change notification.
 */
using ReactiveUI;

namespace Quavenor.ViewModels
{
    public class ViewModelBase : ReactiveObject
    {
    }
}

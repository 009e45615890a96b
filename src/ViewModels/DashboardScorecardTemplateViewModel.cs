/*
 * Abstract ViewModelBase subclass with no members of its own, meant for derivation.
 */
namespace Quavenor.ViewModels
{
    public abstract class DashboardScorecardTemplateViewModel : ViewModelBase
    {
    }
}

/*
 * Empty plain class; unlike its neighbours it does not derive from ViewModelBase.
 */
namespace Quavenor.ViewModels.Templates
{
    public class TagViewModel
    {
    }
}

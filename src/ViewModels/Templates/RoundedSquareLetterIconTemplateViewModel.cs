/*
 * Empty view model adding nothing to what ViewModelBase provides.
 */
using Newtonsoft.Json;

namespace Quavenor.ViewModels.Templates
{
    public class RoundedSquareLetterIconTemplateViewModel : ViewModelBase
    {
    }
}

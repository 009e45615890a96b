/*
 * Abstract, empty subclass of ViewModelBase, usable only through derived types.
 */
using Quavenor.Rest.Dto;
using Newtonsoft.Json;

namespace Quavenor.ViewModels.Templates
{
    public abstract class ResidentVitalItemTemplateViewModel : ViewModelBase
    {
    }
}

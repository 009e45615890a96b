/*
 * Abstract, empty subclass of ViewModelBase, meant only for deriving from.
 */
using DynamicData;
using Quavenor.Rest.Dto;
using Newtonsoft.Json;

namespace Quavenor.ViewModels.Templates
{
    public abstract class ResidentLabItemTemplateViewModel : ViewModelBase
    {
    }
}

/*
 * Empty view model with no members beyond those of ViewModelBase.
 */
using DynamicData;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Templates
{
    public class ResidentDemographicsTemplateViewModel : ViewModelBase
    {
    }
}

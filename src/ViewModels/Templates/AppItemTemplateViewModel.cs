/*
 * Empty view model adding nothing to what ViewModelBase provides.
 */
using Quavenor.Rest.Dto;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.ViewModels.Templates
{
    public class AppItemTemplateViewModel : ViewModelBase
    {
    }
}

/*
 * Empty view model with no members of its own beyond ViewModelBase.
 */
using Microcharts;
using Quavenor.Rest.Dto;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Reports
{
    public class CensusOverviewItemsRepeaterTemplateViewModel : ViewModelBase
    {
    }
}

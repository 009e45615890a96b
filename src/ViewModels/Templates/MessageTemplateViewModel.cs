/*
 * Empty view model; everything it offers is inherited from ViewModelBase.
 */
using System.Reactive;
using System.Reactive.Linq;
using Quavenor.Helpers;
using Refit;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Newtonsoft.Json;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Templates
{
    public class MessageTemplateViewModel : ViewModelBase
    {
    }
}

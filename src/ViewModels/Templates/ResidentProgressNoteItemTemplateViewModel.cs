/*
 * Abstract class with no members; derived types inherit only ViewModelBase's behaviour through it.
 */
using System.Reactive.Linq;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Newtonsoft.Json;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.ViewModels.Templates
{
    public abstract class ResidentProgressNoteItemTemplateViewModel : ViewModelBase
    {
    }
}

/*
 * Abstract, member-less subclass of ViewModelBase that can only be used through derived types.
 */
using Microcharts;
using Quavenor.Rest.Dto;
using Newtonsoft.Json;
using Plugin.Fingerprint.Abstractions;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Templates
{
    public abstract class DescriptionValueTemplateViewModel : ViewModelBase
    {
    }
}

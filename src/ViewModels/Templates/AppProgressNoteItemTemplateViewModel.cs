/*
 * Abstract class with no members; it only derives from ViewModelBase, so any behaviour has to come
 * from subclasses.
 */
using System.Reactive.Linq;
using Quavenor.Helpers;
using Quavenor.Models;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using Newtonsoft.Json;
using Prism.Navigation;
using Refit;
using ReactiveUI;
using ReactiveUI.Fody.Helpers;
using ReactiveUI.XamForms;
using Xamarin.Forms;

namespace Quavenor.ViewModels.Templates
{
    public abstract class AppProgressNoteItemTemplateViewModel : ViewModelBase
    {
    }
}

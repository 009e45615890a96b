/*
 * Abstract, empty subclass of ViewModelBase, meant only for deriving from.
 */
using ReactiveUI.Fody.Helpers;

namespace Quavenor.ViewModels.Templates
{
    public abstract class TextWithLabelLightTemplateViewModel : ViewModelBase
    {
    }
}

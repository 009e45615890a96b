using Syncfusion.SfAutoComplete.XForms;

namespace Quavenor
{
    /// <summary>The keyword box; its cursor colour is drawn by the platform.</summary>
    public class SfAutoCompleteCustomCursor : SfAutoComplete
    {
    }
}

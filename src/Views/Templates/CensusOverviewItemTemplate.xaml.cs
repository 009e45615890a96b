/*
 * Code-behind for a XAML-compiled template whose constructor only loads its markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CensusOverviewItemTemplate
    {
        public CensusOverviewItemTemplate()
        {
            // Builds the controls declared in XAML; without it the template stays empty.
            InitializeComponent();
        }
    }
}

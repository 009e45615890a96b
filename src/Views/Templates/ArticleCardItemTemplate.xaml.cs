/*
 * XAML card view whose ViewModel property is typed to ArticleCardItemTemplateViewModel through
 * ReactiveUI; its markup is compiled at build time.
 */
using ReactiveUI.XamForms;
using Quavenor.ViewModels;
using Xamarin.Forms.Xaml;
using Xamarin.Forms;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ArticleCardItemTemplate : ReactiveContentView<ArticleCardItemTemplateViewModel>
    {
        public ArticleCardItemTemplate()
        {
            // Creates the elements declared in the XAML markup.
            this.InitializeComponent();
        }
    }
}

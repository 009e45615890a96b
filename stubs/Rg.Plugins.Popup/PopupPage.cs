// Stand-in for Rg.Plugins.Popup (not served): a popup is a content page pushed modally; drawing it
// over the page below is the renderer's part.
namespace Rg.Plugins.Popup.Pages
{
    public class PopupPage : Xamarin.Forms.ContentPage { }
}

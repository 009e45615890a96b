// Stand-in for XamForms.HtmlLabel (not served): a Label whose text is HTML; drawing it is the
// renderer's part, and the phone stand-in prints its text.
namespace XamForms.HtmlLabel
{
    public class HtmlLabel : Xamarin.Forms.Label
    {
        public HtmlLabel() { TextType = Xamarin.Forms.TextType.Html; }
    }
}

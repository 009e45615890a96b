using Xamarin.Forms;

namespace Quavenor
{
    /// <summary>A search bar for dark headers; its light text and icons are drawn by the platform.</summary>
    public class InverseSearchBar : SearchBar
    {
    }
}

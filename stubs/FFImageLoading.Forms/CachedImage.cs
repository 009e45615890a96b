// Stand-in for FFImageLoading.Forms (not served): caching is the device's part, so CachedImage is a plain Image.
namespace FFImageLoading.Forms
{
    public class CachedImage : Xamarin.Forms.Image { }
}

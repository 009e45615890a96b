// Stand-in for Xamarin.CommunityToolkit (not served): a toast is drawn by the device, so the phone
// stand-in's screen prints it as a line.
using System;
using System.Threading.Tasks;
using Xamarin.Forms;

[assembly: XmlnsDefinition("http://xamarin.com/schemas/2020/toolkit", "Xamarin.CommunityToolkit.UI.Views")]

namespace Xamarin.CommunityToolkit.Extensions
{
    public static class VisualElementExtensions
    {
        public static Task DisplayToastAsync(this VisualElement element, string message, int durationMilliseconds = 3000)
        {
            Console.WriteLine($"[toast] {message}");
            return Task.CompletedTask;
        }
    }
}

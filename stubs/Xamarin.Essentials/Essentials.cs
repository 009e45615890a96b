// Stand-in for Xamarin.Essentials (served 1.8.1 throws NotImplementedInReferenceAssemblyException off a
// device): the main thread is the phone stand-in's UI thread, and the dialer prints the number it would dial.
using System;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }

    public class FeatureNotSupportedException : NotSupportedException { }

    public static class PhoneDialer
    {
        public static void Open(string number) => Console.WriteLine($"[dialer] {number}");
    }
}

// Stand-in for UXDivers.Grial (not served): the OnOrientation* markup extensions. The phone stand-in
// is a phone held in portrait; a value not given leaves the target property at its default.
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

[assembly: XmlnsDefinition("http://uxdivers.com/grial", "UXDivers.Grial")]

namespace UXDivers.Grial
{
    public abstract class OnOrientation<T> : IMarkupExtension where T : struct
    {
        private T? _portraitPhone, _portraitTablet;

        public T PortraitPhone { get => _portraitPhone.GetValueOrDefault(); set => _portraitPhone = value; }
        public T LandscapePhone { get; set; }
        public T PortraitTablet { get => _portraitTablet.GetValueOrDefault(); set => _portraitTablet = value; }
        public T LandscapeTablet { get; set; }

        public T Portrait { get => PortraitPhone; set => PortraitPhone = PortraitTablet = value; }
        public T Landscape { get => LandscapePhone; set => LandscapePhone = LandscapeTablet = value; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            var value = Device.Idiom == TargetIdiom.Tablet ? _portraitTablet : _portraitPhone;
            var target = (serviceProvider?.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget)?.TargetProperty as BindableProperty;
            if (target == null) return value.GetValueOrDefault();
            if (!value.HasValue) return target.DefaultValue;
            return value.Value is IConvertible && target.ReturnType != typeof(T)
                ? Convert.ChangeType(value.Value, target.ReturnType)
                : value.Value;
        }
    }

    /// <summary>A text by its key from the app's resources (where the app keeps its strings); the key if there is none.</summary>
    [ContentProperty(nameof(Key))]
    public class Translate : IMarkupExtension<string>
    {
        public string Key { get; set; }

        public string ProvideValue(IServiceProvider serviceProvider) =>
            Application.Current?.Resources.TryGetValue(Key, out var text) == true ? text as string : Key;

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }

    public class OnOrientationDouble : OnOrientation<double> { }

    public class OnOrientationInt : OnOrientation<int> { }

    public class OnOrientationLayoutOptions : OnOrientation<LayoutOptions> { }

    public class OnOrientationThickness : OnOrientation<Thickness> { }
}

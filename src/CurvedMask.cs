using Xamarin.Forms;

namespace Quavenor
{
    /// <summary>
    /// The curved band under a screen's header, in MaskColor; its curve is drawn by the platform.
    /// </summary>
    public class CurvedMask : BoxView
    {
        public static readonly BindableProperty MaskColorProperty = BindableProperty.Create(nameof(MaskColor), typeof(Color), typeof(CurvedMask), Color.Default,
            propertyChanged: (bindable, oldValue, newValue) => ((CurvedMask)bindable).Color = (Color)newValue);

        public Color MaskColor { get => (Color)GetValue(MaskColorProperty); set => SetValue(MaskColorProperty, value); }
    }
}

// Stand-in for UXDivers.Grial (not served): attached properties that only change looks (gradients,
// shadows, safe-area padding, picker borders); drawing is the renderer's part, so they are held only.
using System;
using Xamarin.Forms;

namespace UXDivers.Grial
{
    [Flags]
    public enum IOSSafeArea
    {
        None = 0,
        Top = 1,
        Right = 2,
        Bottom = 4,
        Left = 8,
        NavigationBar = 16,
        AllEdges = Top | Right | Bottom | Left,
        All = AllEdges | NavigationBar,
    }

    public enum BorderStyle { Default, None }

    public static class Effects
    {
        /// <summary>
        /// Every property in this class is only stored and read back, so no gradient, safe-area
        /// padding, shadow or corner is applied to the view. Grial's effects apply them.
        /// </summary>
        public static readonly BindableProperty BackgroundGradientProperty = BindableProperty.CreateAttached("BackgroundGradient", typeof(object), typeof(Effects), null);
        public static readonly BindableProperty ApplyIOSSafeAreaAsPaddingProperty = BindableProperty.CreateAttached("ApplyIOSSafeAreaAsPadding", typeof(IOSSafeArea), typeof(Effects), IOSSafeArea.None);
        public static readonly BindableProperty IgnoreIOSSafeAreaOnScrollViewProperty = BindableProperty.CreateAttached("IgnoreIOSSafeAreaOnScrollView", typeof(IOSSafeArea), typeof(Effects), IOSSafeArea.None);
        public static readonly BindableProperty ShadowProperty = BindableProperty.CreateAttached("Shadow", typeof(bool), typeof(Effects), false);
        public static readonly BindableProperty ShadowSizeProperty = BindableProperty.CreateAttached("ShadowSize", typeof(double), typeof(Effects), 0.0);
        public static readonly BindableProperty ShadowIOSColorProperty = BindableProperty.CreateAttached("ShadowIOSColor", typeof(Color), typeof(Effects), Color.Default);
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.CreateAttached("CornerRadius", typeof(double), typeof(Effects), 0.0);

        public static object GetBackgroundGradient(BindableObject view) => view.GetValue(BackgroundGradientProperty);
        public static void SetBackgroundGradient(BindableObject view, object value) => view.SetValue(BackgroundGradientProperty, value);
        public static IOSSafeArea GetApplyIOSSafeAreaAsPadding(BindableObject view) => (IOSSafeArea)view.GetValue(ApplyIOSSafeAreaAsPaddingProperty);
        public static void SetApplyIOSSafeAreaAsPadding(BindableObject view, IOSSafeArea value) => view.SetValue(ApplyIOSSafeAreaAsPaddingProperty, value);
        public static IOSSafeArea GetIgnoreIOSSafeAreaOnScrollView(BindableObject view) => (IOSSafeArea)view.GetValue(IgnoreIOSSafeAreaOnScrollViewProperty);
        public static void SetIgnoreIOSSafeAreaOnScrollView(BindableObject view, IOSSafeArea value) => view.SetValue(IgnoreIOSSafeAreaOnScrollViewProperty, value);
        public static bool GetShadow(BindableObject view) => (bool)view.GetValue(ShadowProperty);
        public static void SetShadow(BindableObject view, bool value) => view.SetValue(ShadowProperty, value);
        public static double GetShadowSize(BindableObject view) => (double)view.GetValue(ShadowSizeProperty);
        public static void SetShadowSize(BindableObject view, double value) => view.SetValue(ShadowSizeProperty, value);
        public static Color GetShadowIOSColor(BindableObject view) => (Color)view.GetValue(ShadowIOSColorProperty);
        public static void SetShadowIOSColor(BindableObject view, Color value) => view.SetValue(ShadowIOSColorProperty, value);
        public static double GetCornerRadius(BindableObject view) => (double)view.GetValue(CornerRadiusProperty);
        public static void SetCornerRadius(BindableObject view, double value) => view.SetValue(CornerRadiusProperty, value);
    }

    public static class PickerProperties
    {
        /// <summary>
        /// A BorderStyle of None is only stored, and the picker keeps its usual border here, unlike
        /// Grial, which removes it.
        /// </summary>
        public static readonly BindableProperty BorderStyleProperty = BindableProperty.CreateAttached("BorderStyle", typeof(BorderStyle), typeof(PickerProperties), BorderStyle.Default);

        public static BorderStyle GetBorderStyle(BindableObject view) => (BorderStyle)view.GetValue(BorderStyleProperty);
        public static void SetBorderStyle(BindableObject view, BorderStyle value) => view.SetValue(BorderStyleProperty, value);
    }
}

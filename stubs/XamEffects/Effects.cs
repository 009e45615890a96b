// Stand-in for XamEffects (not served): Commands.Tap runs its command when the view is tapped;
// the touch colour and rounded border are looks, the renderer's part, so they are only held.
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

namespace XamEffects
{
    public class BorderView : ContentView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(BorderView), 0.0);

        public double CornerRadius { get => (double)GetValue(CornerRadiusProperty); set => SetValue(CornerRadiusProperty, value); }
    }

    public static class TouchEffect
    {
        public static readonly BindableProperty ColorProperty = BindableProperty.CreateAttached("Color", typeof(Color), typeof(TouchEffect), Color.Default);

        public static Color GetColor(BindableObject view) => (Color)view.GetValue(ColorProperty);
        public static void SetColor(BindableObject view, Color value) => view.SetValue(ColorProperty, value);
    }

    public static class Commands
    {
        public static readonly BindableProperty TapProperty = BindableProperty.CreateAttached("Tap", typeof(ICommand), typeof(Commands), null,
            propertyChanged: OnTapChanged);

        public static ICommand GetTap(BindableObject view) => (ICommand)view.GetValue(TapProperty);
        public static void SetTap(BindableObject view, ICommand value) => view.SetValue(TapProperty, value);

        private static void OnTapChanged(BindableObject bindable, object oldValue, object newValue)
        {
            if (!(bindable is View view) || view.GestureRecognizers.OfType<TapGestureRecognizer>().Any(t => t.ClassId == nameof(Commands))) return;
            var tap = new TapGestureRecognizer { ClassId = nameof(Commands) };
            tap.Tapped += (s, e) =>
            {
                var command = GetTap(view);
                // This always passes null; XamEffects passes the view's Commands.TapParameter.
                if (command?.CanExecute(null) == true) command.Execute(null);
            };
            view.GestureRecognizers.Add(tap);
        }
    }
}

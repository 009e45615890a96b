/*
 * A label that, with AutoHide on, re-decides its visibility whenever its text or AutoHide changes,
 * and hides at null, empty or "0" text.
 */
using Xamarin.Forms;

namespace Quavenor
{
    /// <summary>A count in a bubble; with AutoHide it hides while there is nothing to count.</summary>
    public class Badge : Label
    {
        public static readonly BindableProperty AutoHideProperty = BindableProperty.Create(nameof(AutoHide), typeof(bool), typeof(Badge), false,
            propertyChanged: (bindable, oldValue, newValue) => ((Badge)bindable).Hide());

        public bool AutoHide { get => (bool)GetValue(AutoHideProperty); set => SetValue(AutoHideProperty, value); }

        protected override void OnPropertyChanged(string propertyName = null)
        {
            base.OnPropertyChanged(propertyName);
            if (propertyName == nameof(Text)) Hide();
        }

        private void Hide()
        {
            // Text such as "00" or " 0" still shows; only the exact string "0" counts as nothing.
            if (AutoHide) IsVisible = !string.IsNullOrEmpty(Text) && Text != "0";
        }
    }
}

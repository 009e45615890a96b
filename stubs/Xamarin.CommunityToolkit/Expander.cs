// Stand-in for Xamarin.CommunityToolkit's Expander (not served): a header that, tapped, shows or hides
// the content below it. The header sits in an inner StackLayout, as the app's handlers expect
// (header.Parent.Parent is the Expander), and the toggle runs after the header's own tap handlers.
using Xamarin.Forms;

namespace Xamarin.CommunityToolkit.UI.Views
{
    [ContentProperty(nameof(Content))]
    public class Expander : ContentView
    {
        public static readonly BindableProperty IsExpandedProperty = BindableProperty.Create(nameof(IsExpanded), typeof(bool), typeof(Expander), false,
            BindingMode.TwoWay, propertyChanged: (b, o, n) => ((Expander)b).ShowContent());

        public static readonly BindableProperty HeaderProperty = BindableProperty.Create(nameof(Header), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b).Build());

        public new static readonly BindableProperty ContentProperty = BindableProperty.Create(nameof(Content), typeof(View), typeof(Expander), null,
            propertyChanged: (b, o, n) => ((Expander)b).Build());

        private readonly StackLayout _layout = new StackLayout { Spacing = 0 };
        private readonly TapGestureRecognizer _toggle = new TapGestureRecognizer();

        public Expander()
        {
            _toggle.Tapped += (s, e) => IsExpanded = !IsExpanded;
            base.Content = _layout;
        }

        public bool IsExpanded { get => (bool)GetValue(IsExpandedProperty); set => SetValue(IsExpandedProperty, value); }
        public View Header { get => (View)GetValue(HeaderProperty); set => SetValue(HeaderProperty, value); }
        public new View Content { get => (View)GetValue(ContentProperty); set => SetValue(ContentProperty, value); }

        private void Build()
        {
            _layout.Children.Clear();
            if (Header != null)
            {
                Header.GestureRecognizers.Remove(_toggle);
                Header.GestureRecognizers.Add(_toggle);
                _layout.Children.Add(Header);
            }
            if (Content != null) _layout.Children.Add(Content);
            ShowContent();
        }

        private void ShowContent()
        {
            if (Content != null) Content.IsVisible = IsExpanded;
        }
    }
}

// Stand-in for the phone: it starts the real App on the platform stand-in, shows the current page as
// text (title, then each visible label, button, entry, picker, list row and tab, in layout order) and
// takes touches. Alerts, toasts and the dialer print as lines.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace PhoneHost
{
    public class Phone
    {
        private readonly UiThread _ui = new UiThread();
        private static int _httpInFlight;
        private AlertArguments _alert;
        private Page _shownPage;
        private Page _mainPage;
        private Application _app;

        /// <summary>How long the screen may take to settle after a touch.</summary>
        public TimeSpan SettleTimeout { get; set; } = TimeSpan.FromSeconds(30);

        public Phone()
        {
            // The app runs on a device here, even under a test runner: ReactiveUI's main-thread
            // scheduler is then the UI thread for every thread, not a per-thread test scheduler.
            Splat.ModeDetector.OverrideModeDetector(new DeviceMode());
            _ui.Crashed += e =>
            {
                Console.WriteLine($"[crash] {e.GetType().Name}: {e.Message}");
                Console.Error.WriteLine(e);
            };
            _ui.AfterWork += ShowAppearing;
            HttpObserver.Start();
        }

        /// <summary>Starts the app as the platform does, and waits for its first screen.</summary>
        public void Start(Func<Application> createApp)
        {
            _ui.Invoke(() =>
            {
                Device.PlatformServices = new PlatformServices(_ui);
                // Loaded before the dependency service first looks, so it finds the XAML resource loader.
                typeof(Xamarin.Forms.Xaml.Extensions).Assembly.GetTypes();
                Device.SetIdiom(TargetIdiom.Phone);
                DependencyService.Register<ISystemResourcesProvider, SystemResourcesProvider>();
                MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) =>
                {
                    if (!Shows(page)) return;
                    _alert = alert;
                    var buttons = string.Join(" / ", new[] { alert.Accept, alert.Cancel }.Where(b => b != null));
                    Console.WriteLine($"[alert] {alert.Title}: {alert.Message} ({buttons})");
                });
                _app = createApp();
                return 0;
            });
            Settle();
        }

        /// <summary>Whether the page is one of this phone's app (another phone's app may still run beside it).</summary>
        private bool Shows(Element element)
        {
            while (element?.Parent != null) element = element.Parent;
            return element == _app || _app?.MainPage?.Navigation.ModalStack.Contains(element) == true;
        }

        /// <summary>Runs code of the app's on the UI thread, as the platform would, and waits for the screen.</summary>
        public void Run(Action action) => Touch(action);

        private Page TopPage()
        {
            var main = _app?.MainPage;
            var page = main?.Navigation.ModalStack.LastOrDefault() ?? main;
            while (page is NavigationPage navigationPage) page = navigationPage.CurrentPage;
            return page;
        }

        private static readonly FieldInfo ItemTapped = typeof(ListView).GetField(nameof(ListView.ItemTapped), BindingFlags.Instance | BindingFlags.NonPublic);

        private static readonly PropertyInfo IsPlatformEnabled =
            typeof(VisualElement).GetProperty("IsPlatformEnabled", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

        /// <summary>
        /// The platform marks the pages it shows as rendered (a page holds its alerts until then),
        /// tells the page it shows, and the one it stops showing.
        /// </summary>
        private void ShowAppearing()
        {
            var main = _app?.MainPage;
            if (main != _mainPage)
            {
                // A new main page starts with no pages over it, as on a device.
                _mainPage = main;
                while (main?.Navigation.ModalStack.Count > 0) main.Navigation.PopModalAsync(false);
            }
            if (main != null)
                foreach (var shown in new[] { main }.Concat(main.Navigation.ModalStack).SelectMany(p => p is NavigationPage n ? new[] { p }.Concat(n.Navigation.NavigationStack) : new[] { p }))
                    if (!(bool)IsPlatformEnabled.GetValue(shown)) IsPlatformEnabled.SetValue(shown, true);
            var page = TopPage();
            if (page == _shownPage) return;
            if (_shownPage != null) Leaving?.Invoke(Text(_shownPage));
            _shownPage?.SendDisappearing();
            _shownPage = page;
            page?.SendAppearing();
        }

        /// <summary>Raised with the screen of the page the phone stops showing, as it last showed.</summary>
        public event Action<string> Leaving;

        /// <summary>The current screen, as the lines it shows.</summary>
        public string Show() => _ui.Invoke(() => Text(TopPage()));

        private string Text(Page page)
        {
            var text = new StringBuilder();
            text.AppendLine($"== {page?.Title ?? page?.GetType().Name} ==");
            if (page == null) return text.ToString();
            if (NavigationPage.GetTitleView(page) is View titleView)
                foreach (var line in Lines(titleView)) text.AppendLine(line);
            foreach (var item in page.ToolbarItems) text.AppendLine($"[{ToolbarText(item)}]");
            foreach (var line in Lines(page)) text.AppendLine(line);
            return text.ToString();
        }

        private IEnumerable<string> Lines(Element root) =>
            Visible(root).Select(Describe).Where(line => line != null);

        /// <summary>The visible elements under root, depth first, in layout order.</summary>
        internal static IEnumerable<Element> Visible(Element root)
        {
            if (root is VisualElement visual && !visual.IsVisible) yield break;
            yield return root;
            foreach (var child in Children(root))
                foreach (var element in Visible(child))
                    yield return element;
        }

        private static IEnumerable<Element> Children(Element element)
        {
            IEnumerable<Element> children = element switch
            {
                ListView list => Rows(list),
                Cell => Enumerable.Empty<Element>(),
                ContentPage page => new[] { page.Content },
                ScrollView scroll => new[] { scroll.Content },
                ContentView view => new[] { view.Content },
                Grid grid => grid.Children.OrderBy(Grid.GetRow).ThenBy(Grid.GetColumn),
                Layout layout => layout.Children.OfType<Element>(),
                _ => ((IElementController)element).LogicalChildren,
            };
            return children.Where(child => child != null);
        }

        /// <summary>A list's rows: its cells, group headers included, made as the platform makes them.</summary>
        private static IEnumerable<Element> Rows(ListView list)
        {
            var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
            if (!list.IsGroupingEnabled) return items.Cast<Cell>().ToList();
            var rows = new List<Element>();
            for (var i = 0; i < items.Count; i++)
            {
                var group = items.GetGroup(i);
                rows.Add(group.HeaderContent);
                rows.AddRange(group.Cast<Cell>());
            }
            return rows;
        }

        private static string ToolbarText(ToolbarItem item) => item.Text ?? (item.IconImageSource as FontImageSource)?.Glyph;

        /// <summary>HTML as the text it shows: bold as *bold*, a block's end a line break, other tags dropped.</summary>
        private static string HtmlText(string html) => html == null ? null : System.Net.WebUtility.HtmlDecode(
            System.Text.RegularExpressions.Regex.Replace(
                System.Text.RegularExpressions.Regex.Replace(
                    System.Text.RegularExpressions.Regex.Replace(html, "</?b>", "*"), "</(h[1-6]|p|li|div)>|<br ?/?>", "\n"), "<[^>]+>", "")).Trim();

        private static string Describe(Element element) => element switch
        {
            Microcharts.Forms.ChartView chart => chart.Chart == null ? null
                : "[chart] " + string.Join(", ", chart.Chart.Entries.Select(e => chart.Chart is Microcharts.RadialGaugeChart
                    ? $"{e.Label} {e.ValueLabel}" : e.Value.ToString(System.Globalization.CultureInfo.InvariantCulture))),
            WebView web => HtmlText((web.Source as HtmlWebViewSource)?.Html),
            ViewCell cell => string.Join(" | ", Visible(cell.View).Select(Describe).Where(line => line != null)),
            TextCell cell => cell.Text,
            Button button => $"[{button.Text}]",
            Label label => string.IsNullOrEmpty(Text(label)) ? null : label.TextType == TextType.Html ? HtmlText(Text(label)) : Text(label),
            Entry entry => $"<{entry.Placeholder}: {entry.Text}>",
            SearchBar search => $"<{search.Placeholder}: {search.Text}>",
            Picker picker => string.IsNullOrEmpty(picker.Title) ? $"({picker.SelectedItem})" : $"({picker.Title}: {picker.SelectedItem})",
            ActivityIndicator indicator => indicator.IsRunning ? "(busy)" : null,
            RefreshView refresh => refresh.IsRefreshing ? "(refreshing)" : null,
            CheckBox box => box.IsChecked ? "[x]" : "[ ]",
            _ => null,
        };

        private static string Text(Label label) => label.FormattedText?.ToString() ?? label.Text;

        private static bool Busy(Element root) =>
            Visible(root).Any(e => (e is ActivityIndicator indicator && indicator.IsRunning) || (e is RefreshView refresh && refresh.IsRefreshing));

        /// <summary>
        /// Waits until the UI thread is idle, no request is in flight and no busy indicator shows.
        /// </summary>
        public void Settle() => Settle(TimeSpan.FromMilliseconds(200));

        /// <summary>As Settle, with the UI thread quiet for at least the given time.</summary>
        private void Settle(TimeSpan quiet)
        {
            var start = DateTime.UtcNow;
            var deadline = start + SettleTimeout;
            while (DateTime.UtcNow < deadline)
            {
                Thread.Sleep(50);
                if (!_ui.IsIdle || Volatile.Read(ref _httpInFlight) > 0) continue;
                if (DateTime.UtcNow - _ui.LastWork < TimeSpan.FromMilliseconds(200) || DateTime.UtcNow - start < quiet) continue;
                var page = TopPage();
                if (_alert == null && page != null && _ui.Invoke(() => Busy(page))) continue;
                return;
            }
        }

        private void Touch(Action action, double quietSeconds = 0)
        {
            _ui.Invoke(() => { action(); return 0; });
            Settle(TimeSpan.FromSeconds(Math.Max(0.2, quietSeconds)));
        }

        private Element Find(Func<Element, bool> match, string what) =>
            _ui.Invoke(() => Screen(TopPage()).FirstOrDefault(match)) ?? throw new InvalidOperationException($"No {what} on the screen:\n{Show()}");

        /// <summary>What the screen shows: the page's title view, then the page.</summary>
        private static IEnumerable<Element> Screen(Page page)
        {
            if (page == null) return Enumerable.Empty<Element>();
            var titleView = NavigationPage.GetTitleView(page);
            return (titleView == null ? Enumerable.Empty<Element>() : Visible(titleView)).Concat(Visible(page));
        }

        /// <summary>Taps the first button or tappable element showing the text.</summary>
        public void Tap(string text)
        {
            var toolbarItem = _ui.Invoke(() => TopPage()?.ToolbarItems.FirstOrDefault(item => ToolbarText(item) == text));
            if (toolbarItem != null)
            {
                Touch(() => ((IMenuItemController)toolbarItem).Activate());
                return;
            }
            var element = Find(e => Describe(e) is string line && (line == text || line == $"[{text}]" || (e is Cell && line.Split(" | ").Contains(text)))
                && Tappable(e) != null, $"tappable '{text}'");
            Touch(() => Tappable(element)());
        }

        /// <summary>
        /// What a tap on the element does: a button clicks, a row of a list that selects rows or
        /// listens for row taps is tapped, and
        /// otherwise the nearest view with tap gestures gets them, or the nearest row's check box toggles.
        /// </summary>
        private static Action Tappable(Element element)
        {
            if (element is Button button) return () => ((IButtonController)button).SendClicked();
            if (element is Cell cell && cell.Parent is ListView list)
            {
                if (list.SelectionMode != ListViewSelectionMode.None || ItemTapped.GetValue(list) != null)
                {
                    var items = ((ITemplatedItemsView<Cell>)list).TemplatedItems;
                    var index = items.GetGlobalIndexOfItem(cell.BindingContext);
                    return () => ((IListViewController)list).NotifyRowTapped(index, cell);
                }
                element = (cell as ViewCell)?.View;
            }
            for (var current = element; current != null && !(current is Page); current = current.Parent)
            {
                if (current is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                    return () => taps.ForEach(tap => SendTapped(tap, view));
                if (current is Layout<View> row && row.Children.OfType<CheckBox>().FirstOrDefault() is CheckBox box)
                    return () => box.IsChecked = !box.IsChecked;
            }
            return null;
        }

        private static void SendTapped(TapGestureRecognizer tap, View view) =>
            typeof(TapGestureRecognizer).GetMethod("SendTapped", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public)
                .Invoke(tap, new object[] { view });

        /// <summary>
        /// Types into the entry or search bar with that placeholder or name, then presses enter, and
        /// pauses as a user would, so a search that waits for a pause in typing runs.
        /// </summary>
        public void Type(string field, string text)
        {
            var element = Find(e => (e is Entry entry && entry.Placeholder == field) || (e is SearchBar bar && bar.Placeholder == field)
                || (e is InputView && e.FindByName(field) == e), $"field '{field}'");
            Touch(() =>
            {
                ((InputView)element).Text = text;
                if (element is Entry entry) ((IEntryController)entry).SendCompleted();
                if (element is SearchBar bar) ((ISearchBarController)bar).OnSearchButtonPressed();
            }, 1.2);
        }

        /// <summary>Picks the item in the picker with that title or shown value.</summary>
        public void Pick(string picker, string item)
        {
            var element = (Picker)Find(e => e is Picker p && (p.Title == picker || p.SelectedItem?.ToString() == picker), $"picker '{picker}'");
            Touch(() =>
            {
                var items = element.ItemsSource?.Cast<object>().Select(element.ItemDisplayBinding == null ? (Func<object, string>)(o => o?.ToString()) : o => Display(element, o)).ToList()
                    ?? element.Items.ToList();
                var index = items.IndexOf(item);
                if (index < 0) throw new InvalidOperationException($"No item '{item}' in the picker");
                element.SelectedIndex = index;
            });
        }

        private static string Display(Picker picker, object item)
        {
            var probe = new Label { BindingContext = item };
            probe.SetBinding(Label.TextProperty, picker.ItemDisplayBinding);
            return probe.Text;
        }

        /// <summary>Pulls the visible list down to refresh it.</summary>
        public void Pull()
        {
            var refresh = (RefreshView)Find(e => e is RefreshView, "refreshable list");
            Touch(() => refresh.IsRefreshing = true);
        }

        /// <summary>The device's back button.</summary>
        public void Back() => Touch(async () =>
        {
            var page = TopPage();
            if (page.SendBackButtonPressed()) return;
            var main = _app.MainPage;
            if (main.Navigation.ModalStack.Contains(page)) await main.Navigation.PopModalAsync();
            else if (page.Parent is NavigationPage stack && stack.Navigation.NavigationStack.Count > 1) await stack.PopAsync();
        });

        /// <summary>Answers the open alert with one of its buttons.</summary>
        public void Answer(string button)
        {
            var alert = _alert ?? throw new InvalidOperationException("No alert is open");
            if (button != alert.Accept && button != alert.Cancel) throw new InvalidOperationException($"The alert has no '{button}'");
            _alert = null;
            Touch(() => alert.SetResult(button == alert.Accept));
        }

        private class DeviceMode : Splat.IModeDetector
        {
            public bool? InUnitTestRunner() => false;
        }

        /// <summary>Counts the app's HTTP requests in flight, so the screen is not shown half loaded.</summary>
        private class HttpObserver : IObserver<DiagnosticListener>, IObserver<KeyValuePair<string, object>>
        {
            private static bool _started;

            public static void Start()
            {
                if (_started) return;
                _started = true;
                DiagnosticListener.AllListeners.Subscribe(new HttpObserver());
            }

            public void OnNext(DiagnosticListener listener)
            {
                if (listener.Name == "HttpHandlerDiagnosticListener") listener.Subscribe(this);
            }

            public void OnNext(KeyValuePair<string, object> value)
            {
                if (value.Key == "System.Net.Http.HttpRequestOut.Start") Interlocked.Increment(ref _httpInFlight);
                if (value.Key == "System.Net.Http.HttpRequestOut.Stop") Interlocked.Decrement(ref _httpInFlight);
            }

            public void OnCompleted() { }
            public void OnError(Exception error) { }
        }
    }
}

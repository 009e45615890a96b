/*
 * Starts the app with Prism's Unity container: it registers each page with its view model for
 * navigation, registers the shared services as singletons, and then opens the sign-in page. Prism
 * calls RegisterTypes before OnInitialized, so every page and service must be registered there
 * before any navigation can resolve it. The static properties hold session values that any code
 * can read or write through App. The file also builds a control template for a round check mark,
 * in code, with its optional content placed beside it.
 */
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using Prism;
using Prism.Ioc;
using Prism.Unity;
using Quavenor.ViewModels;
using Quavenor.Views;
using Quavenor.Views.Reports;
using Quavenor.ViewModels.Reports;
using Quavenor.Views.Apps;
using Quavenor.ViewModels.Apps;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

using Quavenor.Helpers;
using Quavenor.Services;

[assembly: Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]

namespace Quavenor
{
    public partial class App : PrismApplication
    {
        /// <summary>
        /// Process-wide static values with no locking; they are empty until some other code assigns
        /// them, and they keep their last values for the life of the process.
        /// </summary>
        public static string Username { get; set; }
        public static string TenantId { get; set; }
        public static string ClientCode { get; set; }
        public static string SelectedFacility { get; set; }

        /* 
         * The Xamarin Forms XAML Previewer in Visual Studio uses System.Activator.CreateInstance.
         * This imposes a limitation in which the App class must have a default constructor. 
         * App(IPlatformInitializer initializer = null) cannot be handled by the Activator.
         */
        public App() : this(null) { }

        /// <summary>
        /// Prism uses the initializer to add platform-specific registrations to the container; the
        /// parameterless constructor passes null, which means there are none.
        /// </summary>
        public App(IPlatformInitializer initializer) : base(initializer) { }

        /// <summary>
        /// This is async void, so the base class does not wait for it: startup returns at the first
        /// await, and the failure check runs later, once navigation finishes.
        /// </summary>
        protected override async void OnInitialized()
        {
            // Loads the XAML resources before navigation, so the first page can find the shared
            // styles.
            InitializeComponent();

            var navigationResult = await NavigationService.NavigateAsync(Const.NavigateSignIn);

            // A failed navigation is only logged; nothing retries it, so the app may be left with
            // no page.
            if (!navigationResult.Success)
            {
                // Produces text such as "Navigation failed (Navigation destination: X)", where X
                // is the value of Const.NavigateSignIn.
                Analytics.TrackEvent("Navigation failed" + " (" + "Navigation destination: " + Const.NavigateSignIn + ")");
            }
        }

        protected override void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // NavigationPage has no view model; it only wraps other pages when a navigation path
            // includes it.
            containerRegistry.RegisterForNavigation<NavigationPage>();
            containerRegistry.RegisterForNavigation<SignIn, SignInViewModel>();
            containerRegistry.RegisterForNavigation<NoAccess, NoAccessViewModel>();
            containerRegistry.RegisterForNavigation<Tabs, TabsViewModel>();
            containerRegistry.RegisterForNavigation<WhatsNew, WhatsNewViewModel>();
            containerRegistry.RegisterForNavigation<Validate, ValidateViewModel>();
            containerRegistry.RegisterForNavigation<Views.Reports.Reports, ReportsViewModel>();
            // Registered under a custom key, so callers must navigate with "ReportDailyCensus";
            // the other pages use their view type name as the key.
            containerRegistry.RegisterForNavigation<ReportCurrentCensus, ReportCurrentCensusViewModel>("ReportDailyCensus");
            containerRegistry.RegisterForNavigation<ReportAdmissions, ReportAdmissionsViewModel>();
            containerRegistry.RegisterForNavigation<ReportDischarges, ReportDischargesViewModel>();
            containerRegistry.RegisterForNavigation<ReportHospitalTransfers, ReportHospitalTransfersViewModel>();
            containerRegistry.RegisterForNavigation<ReportDailyLabor, ReportDailyLaborViewModel>();
            containerRegistry.RegisterForNavigation<ReportCriticalLabs, ReportCriticalLabsViewModel>();
            containerRegistry.RegisterForNavigation<ReportAbnormalVitals, ReportAbnormalVitalsViewModel>();
            containerRegistry.RegisterForNavigation<ReportO2Sats, ReportO2SatsViewModel>();
            containerRegistry.RegisterForNavigation<ReportTemps, ReportTempsViewModel>();
            containerRegistry.RegisterForNavigation<Filter, FilterViewModel>();
            containerRegistry.RegisterForNavigation<MultiSelect, MultiSelectViewModel>();
            containerRegistry.RegisterForNavigation<ResidentDetail, ResidentDetailViewModel>();
            containerRegistry.RegisterForNavigation<ProgressNoteDetail, ProgressNoteDetailViewModel>();
            containerRegistry.RegisterForNavigation<AppResidentLookup, AppResidentLookupViewModel>();
            containerRegistry.RegisterForNavigation<AppProgressNotesLookup, AppProgressNotesLookupViewModel>();

            // Singletons: each service is created once and the same instance is injected into
            // every view model, so state held in a service is shared across pages.
            containerRegistry.RegisterSingleton<IAppCenterService, AppCenterService>();
            containerRegistry.RegisterSingleton<IAuthenticationService, AuthenticationService>();
            containerRegistry.RegisterSingleton<ICensusService, CensusService>();
            containerRegistry.RegisterSingleton<IClinicalService, ClinicalService>();
            containerRegistry.RegisterSingleton<IFacilitiesService, FacilitiesService>();
            containerRegistry.RegisterSingleton<IHttpClientService, HttpClientService>();
            containerRegistry.RegisterSingleton<IPhoneService, PhoneService>();
            containerRegistry.RegisterSingleton<ILaborService, LaborService>();
            containerRegistry.RegisterSingleton<IReportModulesService, ReportModulesService>();
            containerRegistry.RegisterSingleton<IResidentService, ResidentService>();
            containerRegistry.RegisterSingleton<IUserService, UserService>();
        }

        /// <summary>
        /// Builds a check mark made of two round marks that overlap in column 0, plus the control's
        /// own content in column 1.
        /// </summary>
        private static ControlTemplate CreateCheckControlTemplate()
        {
            return new ControlTemplate(() =>
            {
                var root = new Grid();
                var nameScope = new NameScope();
                // The template gets its own name scope, so the names "Unchecked" and "Checked"
                // resolve inside each control that uses this template.
                NameScope.SetNameScope(root, nameScope);

                // Auto widths make each column exactly as wide as the mark or the content inside
                // it.
                root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
                root.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

                // Empty round mark shown while unchecked
                var uncheckedGrid = new Grid { StyleId = "Unchecked" };
                ((INameScope)nameScope).RegisterName("Unchecked", uncheckedGrid);
                Grid.SetColumn(uncheckedGrid, 0);

                // Its corner radius is half its 26 size, which makes the frame a circle. Zero
                // padding stops Frame's default padding from pushing content off center.
                var uncheckedFrame = new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 13,
                    WidthRequest = 26,
                    HeightRequest = 26,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HasShadow = false
                };
                // TemplateBinding finds its source property by name on the templated control; if
                // the name is wrong, the frame quietly keeps its default value.
                uncheckedFrame.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("UncheckedBackgroundColor"));
                uncheckedFrame.SetBinding(Frame.BorderColorProperty, new TemplateBinding("UncheckedBorderColor"));
                uncheckedGrid.Children.Add(uncheckedFrame);
                root.Children.Add(uncheckedGrid);

                // Filled round mark with icon shown while checked
                var checkedGrid = new Grid { StyleId = "Checked" };
                ((INameScope)nameScope).RegisterName("Checked", checkedGrid);
                // This shares column 0 with the unchecked mark. It is added later, so it is drawn
                // on top of it.
                Grid.SetColumn(checkedGrid, 0);

                // The transparent background leaves only the bound border showing as an outer
                // ring.
                var checkedFrame = new Frame
                {
                    Padding = new Thickness(0),
                    CornerRadius = 13,
                    WidthRequest = 26,
                    HeightRequest = 26,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HasShadow = false,
                    BackgroundColor = Color.Transparent
                };
                checkedFrame.SetBinding(Frame.BorderColorProperty, new TemplateBinding("CheckedBorderColor"));

                // A 20-unit circle (radius 10) with a 3-unit margin: (26 − 20) / 2 = 3, so it sits
                // centered inside the 26-unit ring with a 3-unit gap.
                var checkedFill = new Frame
                {
                    Margin = new Thickness(3),
                    CornerRadius = 10,
                    WidthRequest = 20,
                    HeightRequest = 20,
                    VerticalOptions = LayoutOptions.Center,
                    HorizontalOptions = LayoutOptions.Center,
                    HasShadow = false
                };
                checkedFill.SetBinding(VisualElement.BackgroundColorProperty, new TemplateBinding("CheckedBackgroundColor"));
                // The fill has no border, so the only outline is the outer ring's.
                checkedFill.BorderColor = Color.Transparent;
                checkedFrame.Content = checkedFill;
                checkedGrid.Children.Add(checkedFrame);

                var checkedIcon = new Label();
                // Uses a dynamic resource, so the FontIconFill style must be in the app resources,
                // and any change to that style at runtime also applies here.
                checkedIcon.SetDynamicResource(VisualElement.StyleProperty, "FontIconFill");
                checkedIcon.Text = "\uE93A";
                checkedIcon.SetBinding(Label.TextColorProperty, new TemplateBinding("IconColor"));
                checkedIcon.SetBinding(Label.FontSizeProperty, new TemplateBinding("IconFontSize"));
                checkedIcon.HorizontalOptions = LayoutOptions.Center;
                checkedIcon.VerticalOptions = LayoutOptions.Center;
                checkedGrid.Children.Add(checkedIcon);
                root.Children.Add(checkedGrid);

                // Shows the templated control's Content to the right of the mark.
                var contentPresenter = new ContentPresenter();
                Grid.SetColumn(contentPresenter, 1);
                contentPresenter.VerticalOptions = LayoutOptions.Center;
                root.Children.Add(contentPresenter);

                return root;
            });
        }
    }
}

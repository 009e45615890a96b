/*
 * A reusable view that shows one resident's demographics, admission and physician details by
 * copying fields from a bindable ResidentDto into named XAML controls. Each time Resident changes,
 * the static change callback rewrites every control, so a null resident blanks the values and
 * hides the optional rows. When the resident has a physician number, tapping the physician row
 * passes that number to PhoneService to place a call.
 */
using System;
using Quavenor.Rest.Dto;
using Quavenor.Services;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResidentDemographicsTemplate : ReactiveContentView<ViewModels.Templates.ResidentDemographicsTemplateViewModel>
    {
        /// <summary>
        /// Two-way by default, with a fresh ResidentDto as the default value.
        /// </summary>
        public static readonly BindableProperty ResidentProperty =
            BindableProperty.Create(nameof(Resident), typeof(ResidentDto), typeof(ResidentDemographicsTemplate),
                new ResidentDto(), defaultBindingMode: BindingMode.TwoWay,
                propertyChanged: ResidentPropertyChanged);

        public ResidentDto Resident
        {
            get => (ResidentDto)GetValue(ResidentProperty);
            set => SetValue(ResidentProperty, value);
        }

        private static void ResidentPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var template = (ResidentDemographicsTemplate) bindable;
            var resident = (ResidentDto) newValue;
            // A null resident clears the text and hides the location rather than throwing.
            template.Location.Text = resident == null ? string.Empty : resident.Location;
            template.Location.IsVisible = resident != null && !(string.IsNullOrEmpty(resident.Location));
            template.Gender.Value = resident == null ? string.Empty : resident.Gender;
            template.Dob.Value = resident == null ? string.Empty : resident.Dob.ToShortDateString();
            template.Age.Value = resident == null ? string.Empty : resident.Age.ToString();
            template.DeceasedDate.Value = resident == null ? string.Empty : resident.DeceasedDate.ToString("MM/dd/yyyy hh:mm tt");
            // The deceased date is written even for living residents, but it is shown only when
            // IsExpired is true.
            template.DeceasedDate.IsVisible = resident?.IsExpired ?? false;
            var tapGestureRecognizer = new TapGestureRecognizer();

            if (resident != null)
            {
                // The number is stored as the gesture's parameter and read back from
                // TappedEventArgs when tapped.
                tapGestureRecognizer.CommandParameter = resident.PhysicianNumber;
                tapGestureRecognizer.Tapped += (s, e) =>
                {
                    var number = (string) ((TappedEventArgs) e).Parameter;
                    var phoneService = new PhoneService();
                    phoneService.PlacePhoneCall(number);
                };
            }

            template.PhysicianName.Text = resident == null ? string.Empty : resident.PhysicianName;
            template.PhysicianNameLabel.IsVisible = !string.IsNullOrEmpty(resident?.PhysicianNumber);
            template.PhysicianLayout.IsVisible = resident != null && !string.IsNullOrEmpty(resident.PhysicianName);
            template.PhysicianNumberIcon.IsVisible = !string.IsNullOrEmpty(resident?.PhysicianNumber);
            // Clearing first stops taps from stacking up when Resident is set more than once.
            template.PhysicianLayout.GestureRecognizers.Clear();
            if (!string.IsNullOrEmpty(resident?.PhysicianNumber))
            {
                template.PhysicianLayout.GestureRecognizers.Add(tapGestureRecognizer);
            }
            template.PayerType.Value = resident == null ? string.Empty : resident.PayerType;
            template.AdmissionDate.Value = resident == null ? string.Empty : resident.AdmissionDate.ToShortDateString();
            template.LengthOfStay.Value = resident == null ? string.Empty : resident.LengthOfStayDays;
            template.DischargedDate.Value = resident == null ? string.Empty : resident.DischargeDate.ToShortDateString();
            // DateTime.MinValue means no discharge, so the row is hidden in that case.
            template.DischargedDate.IsVisible = resident != null && resident.DischargeDate != DateTime.MinValue;
        }

        public ResidentDemographicsTemplate()
        {
            InitializeComponent();
            // The same view model instance serves as both the ReactiveUI ViewModel and the Xamarin
            // BindingContext.
            BindingContext = ViewModel = new ViewModels.Templates.ResidentDemographicsTemplateViewModel();
            this.WhenActivated(disposableRegistration => { });
        }
    }
}

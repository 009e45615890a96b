/*
 * Shows a value and a description in two labels of a reactive content view whose view model type
 * is TextWithLabelLightTemplateViewModel. Each is a two-way bindable string property whose static
 * change callback copies the new value into its label, so bindings drive the labels.
 */
using System.Reactive.Disposables;
using System.Reactive.Linq;
using Quavenor.ViewModels;
using Quavenor.ViewModels.Templates;
using ReactiveUI;
using ReactiveUI.XamForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Quavenor.Views.Templates
{
	public partial class TextWithLabelLightTemplate : ReactiveContentView<TextWithLabelLightTemplateViewModel>
	{
		/// <summary>
		/// Default is ""; the change callback pushes each new value straight into ValueLabel.
		/// </summary>
		public static readonly BindableProperty ValueProperty =
			BindableProperty.Create("Value", typeof(string), typeof(TextWithLabelLightTemplate), "", BindingMode.TwoWay, null, ValuePropertyChanged);
		
		/// <summary>
		/// Works like ValueProperty: default "", two-way, and its callback writes DescriptionLabel.
		/// </summary>
		public static readonly BindableProperty DescriptionProperty =
			BindableProperty.Create("Description", typeof(string), typeof(TextWithLabelLightTemplate), "", BindingMode.TwoWay, null, DescriptionPropertyChanged);

		public TextWithLabelLightTemplate()
		{
			// Creates ValueLabel and DescriptionLabel, which both change callbacks write to.
			InitializeComponent();

		}

		public string Value
		{
			// Reads the stored property, not the label text.
			get => GetValue(ValueProperty)?.ToString();
			set => SetValue(ValueProperty, value);

		}

		private static void ValuePropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var template = bindable as TextWithLabelLightTemplate;
			// A null value clears the label's text, and the getter then returns null.
			template.ValueLabel.Text = newValue?.ToString();
		}
		
		public string Description
		{
			get => GetValue(DescriptionProperty)?.ToString();
			set => SetValue(DescriptionProperty, value);

		}

		private static void DescriptionPropertyChanged(BindableObject bindable, object oldValue, object newValue)
		{
			var template = bindable as TextWithLabelLightTemplate;
			// As with Value, null clears the label.
			template.DescriptionLabel.Text = newValue?.ToString();
		}

	}
}

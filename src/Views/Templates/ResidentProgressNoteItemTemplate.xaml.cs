/*
 * Shows a resident progress note item whose bindable ShowPreview flag, default false, toggles the
 * note preview label's visibility through a static change callback.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using ReactiveUI;
using ReactiveUI.XamForms;

namespace Quavenor.Views.Templates
{
  [XamlCompilation(XamlCompilationOptions.Compile)]

  public partial class ResidentProgressNoteItemTemplate : ReactiveContentView<ViewModels.Templates.ResidentProgressNoteItemTemplateViewModel>
  {
    public ResidentProgressNoteItemTemplate()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Xamarin.Forms invokes the callback only when the value differs, so setting false first
    /// triggers nothing.
    /// </summary>
    public static readonly BindableProperty ShowPreviewProperty =
      BindableProperty.Create(nameof(ShowPreview), typeof(bool), typeof(ResidentProgressNoteItemTemplate), false, propertyChanged: ShowPreviewPropertyChanged);

    public bool ShowPreview
    {
      get => (bool)GetValue(ShowPreviewProperty);
      set => SetValue(ShowPreviewProperty, value);
    }

    private static void ShowPreviewPropertyChanged(BindableObject bindable, object oldValue, object newValue)
    {
      var obj = (ResidentProgressNoteItemTemplate)bindable;
      // The callback reaches the named label, so it relies on InitializeComponent having run in
      // the constructor.
      obj.NotePreviewLabel.IsVisible = (bool)newValue;
    }
  }
}

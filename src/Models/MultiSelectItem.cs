using ReactiveUI;
using ReactiveUI.Fody.Helpers;

using Quavenor.Rest.Dto;
using static Quavenor.Helpers.Util;

namespace Quavenor.Models
{
	/// <summary>
	/// A checkbox option. Because it is a ReactiveObject, IsChecked raises change notification,
	/// while Text does not.
	/// </summary>
	public class MultiSelectItem : ReactiveObject
	{
		/// <summary>
		/// Items built from text alone start checked.
		/// </summary>
		public MultiSelectItem(string text)
		{
			IsChecked = true;
			Text = text;
		}
		public MultiSelectItem(string text, bool isChecked)
		{
			IsChecked = isChecked;
			Text = text;
		}

		public string Text { get; set; }
		[Reactive]
		public bool IsChecked { get; set; }
	}
}

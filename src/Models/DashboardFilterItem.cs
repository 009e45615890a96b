/*
 * A named dashboard filter option and whether it is selected, both set by the constructor and
 * marked Reactive.
 */
using ReactiveUI.Fody.Helpers;

using Quavenor.Rest.Dto;
using static Quavenor.Helpers.Util;

namespace Quavenor.Models
{
	public class DashboardFilterItem 
	{
		public DashboardFilterItem(string name, bool isSelected)
		{
			Name = name;
			IsSelected = isSelected;
		}

		[Reactive]
		public string Name { get; set; }
		[Reactive]
		public bool IsSelected { get; set; }
	}
}

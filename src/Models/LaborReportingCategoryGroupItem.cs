/*
 * A group of labor reporting categories, with the group's productive HPPD and its variance from
 * budget.
 */
using System.Collections.ObjectModel;

namespace Quavenor.Models
{
	public class LaborReportingCategoryGroupItem
	{
		public LaborReportingCategoryGroupItem(string group, int groupSortOrder, ObservableCollection<LaborReportingCategoryItem> reportingCategoryList, double productiveHppd, double varianceFromBudgetProductiveHppd)
		{
			ReportingCategoryGroup = group;
			// A sort order of zero or below becomes 100, so such groups are stored with 100
			// instead of 0 or a negative value.
			ReportingCategoryGroupSortOrder = groupSortOrder > 0 ? groupSortOrder:100;
			ReportingCategoryList = reportingCategoryList;
			ProductiveHppd = productiveHppd;
			VarianceFromBudgetProductiveHppd = varianceFromBudgetProductiveHppd;
		}

		public string ReportingCategoryGroup { get; set; }
		public int ReportingCategoryGroupSortOrder { get; set; }
		public ObservableCollection<LaborReportingCategoryItem> ReportingCategoryList { get; set; }
		public string Group {
			get
			{
				// ToUpper on a null group name throws, and the catch turns that into null, so
				// Group is null whenever ReportingCategoryGroup is.
				try
				{
					return ReportingCategoryGroup.ToUpper();
				}
				catch (System.Exception)
				{
					return null;
				}
			}
		}
		public double ProductiveHppd { get; set; }
		public double VarianceFromBudgetProductiveHppd { get; set; }
	}
}

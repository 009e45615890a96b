/*
 * One labor reporting category with its employee rows, the category's productive HPPD and its
 * variance from budget. LaborReportingCategoryGroupItem holds lists of these.
 */
using Quavenor.Rest.Dto;
using System.Collections.ObjectModel;

namespace Quavenor.Models
{
	public class LaborReportingCategoryItem
	{
		public LaborReportingCategoryItem(string category, int categorySortOrder, ObservableCollection<LaborByEmployeeDto> employeeList, double productiveHppd, double varianceFromBudgetProductiveHppd)
		{
			ReportingCategory = category;
			// As in the group item, a zero or negative sort order is replaced by 100, so -1
			// becomes 100.
			ReportingCategorySortOrder = categorySortOrder > 0 ? categorySortOrder : 100;
			EmployeesList = employeeList;
			ProductiveHppd = productiveHppd;
			VarianceFromBudgetProductiveHppd = varianceFromBudgetProductiveHppd;
		}

		public string ReportingCategory { get; set; }
		public int ReportingCategorySortOrder { get; set; }
		public ObservableCollection<LaborByEmployeeDto> EmployeesList { get; set; }

		public double ProductiveHppd { get; set; }

		public double VarianceFromBudgetProductiveHppd { get; set; }
	}
}

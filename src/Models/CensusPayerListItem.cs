/*
 * Groups census residents under one payer, with a sort order used to order the groups.
 */
using Quavenor.Rest.Dto;
using System.Collections.ObjectModel;

namespace Quavenor.Models
{
	public class CensusPayerListItem
	{
		public CensusPayerListItem(string payer, int payerSortOrder, ObservableCollection<CensusByResidentDto> residents)
		{
			Payer = payer;

			// Non-positive orders fall back to 100, so 0 is stored as 100 while 3 stays 3.
			PayerSortOrder = payerSortOrder > 0 ? payerSortOrder : 100;

			Residents = residents;
		}

		public string Payer { get; }

		public int PayerSortOrder { get; }

		public ObservableCollection<CensusByResidentDto> Residents { get; set; }
	}
}

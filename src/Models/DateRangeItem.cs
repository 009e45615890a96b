/*
 * A named date range for filters. The two name-based constructors derive StartDate and EndDate
 * from the name through SetStartDate and SetEndDate, while the third takes explicit dates. Names
 * match case-sensitively, and any unknown name falls back to today's midnight for both ends. The
 * two-argument constructor leaves Days at 0.
 */
using ReactiveUI.Fody.Helpers;

using Quavenor.Rest.Dto;
using static Quavenor.Helpers.Util;
using System;

namespace Quavenor.Models
{
	public class DateRangeItem 
	{
		public DateRangeItem(string name, bool isSelected, int days)
		{
			Name = name;
			IsSelected = isSelected;
			Days = days;
			StartDate = SetStartDate(name);
			EndDate = SetEndDate(name);
		}
		public DateRangeItem(string name, bool isSelected)
		{
			Name = name;
			IsSelected = isSelected;
			StartDate = SetStartDate(name);
			EndDate = SetEndDate(name);
		}

		public DateRangeItem(string name, bool isSelected, DateTime startDate, DateTime endDate)
		{
			Name = name;
			IsSelected = isSelected;
			StartDate = startDate;
			EndDate = endDate;
		}

		/// <summary>
		/// "Today" and the default start at midnight, while "24 Hours", "3 Days" and "7 Days" count
		/// back from the current time.
		/// </summary>
		private static DateTime SetStartDate(string name)
		{
			// Calendar names start at midnight. "This Week" and "Last Week" pass Sunday as the
			// week start to the StartOfWeek helper, and "Last Month" steps back one month before
			// taking the month start.
			switch (name) {
				case "24 Hours":
					return DateTime.Now.AddDays(-1);
				case "3 Days":
					return DateTime.Now.AddDays(-3);
				case "7 Days":
					return DateTime.Now.AddDays(-7);
				case "Today":
					return DateTime.Today;
				case "Yesterday":
					return DateTime.Today.AddDays(-1);
				case "This Week":
					return DateTime.Today.StartOfWeek(DayOfWeek.Sunday);
				case "Last Week":
					return DateTime.Today.AddDays(-7).StartOfWeek(DayOfWeek.Sunday);
				case "This Month":
					return DateTime.Today.StartOfMonth();
				case "Last Month":
					return DateTime.Today.AddMonths(-1).StartOfMonth();
				default:
					return DateTime.Today;
			}
		}

		/// <summary>
		/// Rolling names end at the current moment, so "3 Days" taken at 14:30 spans from 14:30
		/// three days back to 14:30 now. "Today" and "Yesterday" end at the same midnight they
		/// start from.
		/// </summary>
		private static DateTime SetEndDate(string name)
		{
			switch (name) {
				case "24 Hours":
					return DateTime.Now;
				case "3 Days":
					return DateTime.Now;
				case "7 Days":
					return DateTime.Now;
				case "Today":
					return DateTime.Today;
				case "Yesterday":
					return DateTime.Today.AddDays(-1);
				case "This Week":
					return DateTime.Today.EndOfWeek(DayOfWeek.Sunday);
				case "Last Week":
					return DateTime.Today.AddDays(-7).EndOfWeek(DayOfWeek.Sunday);
				case "This Month":
					return DateTime.Today.EndOfMonth();
				case "Last Month":
					return DateTime.Today.AddMonths(-1).EndOfMonth();
				default:
					return DateTime.Today;
			}
		}

		[Reactive]
		public string Name { get; set; }
		[Reactive]
		public bool IsSelected { get; set; }
		[Reactive]
		public int Days { get; set; }
		[Reactive]
		public DateTime StartDate { get; set; }
		[Reactive]
		public DateTime EndDate { get; set; }
	}
}

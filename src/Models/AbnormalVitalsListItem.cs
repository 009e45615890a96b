/*
 * One abnormal vital reading shaped for a list row. The constructor copies the reading's fields
 * from an AbnormalVitalDto, renaming Result to Value and Date to DateTime, and takes the icon from
 * the caller.
 */
using Quavenor.Rest.Dto;
using System;

namespace Quavenor.Models
{
	public class AbnormalVitalsListItem
	{
		public AbnormalVitalsListItem(AbnormalVitalDto abnormalVitalDto, string icon)
		{
			Icon = icon;
			Value = abnormalVitalDto.Result;
			Type = abnormalVitalDto.Type;
			DateTime = abnormalVitalDto.Date;
			ExceptionType = abnormalVitalDto.ExceptionType;
			ExceptionDescription = abnormalVitalDto.ExceptionDescription;
		}

		public string Icon { get; set; }
		public string Value { get; set; }
		public string Type { get; set; }
		public DateTime DateTime { get; set; }
		public string ExceptionType { get; set; }
		public string ExceptionDescription { get; set; }
	}
}

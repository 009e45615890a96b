/*
 * One progress note for a resident. It extends Resident with note metadata and text, and turns the
 * selected keywords into a comma-separated list and into an HTML rendering of the note with
 * matching words bolded.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using static Quavenor.Helpers.Util;
using Quavenor.Models;
using MoreLinq;
using Newtonsoft.Json;

namespace Quavenor.Rest.Dto
{
	public class ProgressNoteDto : Resident
	{
		[JsonProperty("ProgressNotePK")]
		public string ProgressNotePk { get; set; }
		[JsonProperty("ProgressNoteID")]
		public string ProgressNoteId { get; set; }
		public string Department { get; set; }
		public string Position { get; set; }
		public bool ShowOn24Hr { get; set; }
		public bool ShowOnShift { get; set; }
		public bool HighRisk { get; set; }
		public bool LateEntry { get; set; }
		public string ProgressNoteType { get; set; }
		public DateTime CreatedDate { get; set; }
		public string CreatedBy { get; set; }
		public string SignedBy { get; set; }
		public string NoteText { get; set; }
		public string KeyWords { get; set; }
		public string[] SelectedKeyWords { get; set; }

		/// <summary>
		/// True exactly when SelectedKeyWords has at least one entry, because KeyWordsWithSpaces
		/// returns null otherwise.
		/// </summary>
		public bool HasKeyWords => KeyWordsWithSpaces != null;
		public string KeyWordsWithSpaces
		{
			get
			{
				if (SelectedKeyWords == null || SelectedKeyWords.Length == 0)
					return null;

				// For example "fall, pain".
				return string.Join(", ", SelectedKeyWords);
			}
		}

		public string NoteTextWithBoldKeywords
		{
			get
			{
				if(SelectedKeyWords == null || SelectedKeyWords.Length == 0)
					return $"<span style=\"font-family:'-apple-system','HelveticaNeue';\">{WebUtility.HtmlEncode(NoteText)}</span>";

				// Splitting on single spaces keeps empty tokens where spaces repeat, and joining
				// with spaces restores them. NoteText must be non-null here.
				var allWordsArray = NoteText.Split(' ');
				var boldedWordsArray = new List<string>();

				allWordsArray.ForEach(word =>
				{
					// Matching is a case-insensitive substring test on the word after
					// TrimPunctuation, but the whole encoded word is bolded. With keywords "fall"
					// and "pain", "had a fall, no pain." becomes "had a <b>fall,</b> no
					// <b>pain.</b>". An empty keyword matches every word.
					if (!SelectedKeyWords.Any(selectedKeyWord => word.TrimPunctuation().ToLower().Contains(selectedKeyWord.ToLower())))
					{
						boldedWordsArray.Add(WebUtility.HtmlEncode(word));
					}
					else
					{
						boldedWordsArray.Add($"<b>{WebUtility.HtmlEncode(word)}</b>");
					}
				});

				return $"<span style=\"font-family:'-apple-system','HelveticaNeue';\">{string.Join(" ", boldedWordsArray)}</span>";
			}
		}
	}
}

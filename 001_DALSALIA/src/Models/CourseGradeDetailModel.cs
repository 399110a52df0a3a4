/*
 * Stores one grade component of a student's course as a Realm object. It is filled from JSON whose
 * snake_case keys map onto the properties through JsonProperty attributes, and Key is its Realm
 * primary key. Read-only helpers turn the raw string fields into display values, and count chooses
 * between a compact and an expanded layout.
 */
using System;
using Newtonsoft.Json;
using Realms;

namespace DALSALIA.Models
{
	public class CourseGradeDetailModel : RealmObject
	{
		[JsonProperty("student_number")]
		string student { get; set; }

		[JsonProperty("counter")]
		public string counter { get; set; }

		[JsonProperty("subject_id")]
		public string subjectId { get; set; }

		[JsonProperty("sem")]
		public string sem { get; set; }

		[JsonProperty("sy1")]
		public string syFrom { get; set; }

		[JsonProperty("sec_code")]
		public string sectionCode { get; set; }

		[JsonProperty("term")]
		public string termId { get; set; }

		[JsonProperty("grades_header_id")]
		public string componentId { get; set; }

		[JsonProperty("gh_component_indicator")]
		public string headerId { get; set; }

		[JsonProperty("component_type")]
		public string component { get; set; }

		[JsonProperty("description")]
		public string description { get; set; }

		[JsonProperty("formula_description")]
		public string formula_desc { get; set; }

		[JsonProperty("formula")]
		public string formula { get; set; }

		[JsonProperty("grades")]
		public string grade { get; set; }

		[JsonProperty("no_items")]
		public string total { get; set; }

		[JsonProperty("equivalent_grade")]
		public string equivalent { get; set; }

		[JsonProperty("absent")]
		public string absent { get; set; }

		[JsonProperty("comp_order")]
		public string order { get; set; }

		[JsonProperty("zero_base")]
		public string zeroBase { get; set; }

		public double count { get; set; }

		public string LastUpdated { get; set; }


		#region Helpers
		//Key
		[PrimaryKey]
		public string Key { get; set; }
		public string SchoolYear => syFrom;
		public string SectionCode => sectionCode;
		public string Semester => sem;


		/// <summary>
		/// A missing zeroBase counts as zero-based; otherwise only the exact, case-sensitive "Y"
		/// does, so "y" gives false.
		/// </summary>
		public bool IsZeroBased => string.IsNullOrEmpty(zeroBase) || zeroBase.Equals("Y");
		public string Formula => string.IsNullOrEmpty(formula_desc) ? "-" : formula_desc;
		/// <summary>
		/// With count 2 this gives -1, Show is true and ReqPadding adds 5 above and below; with
		/// count 0 or 1 they are 0, false and no vertical padding.
		/// </summary>
		public double ReqHeight => count > 1 ? -1 : 0;
		public bool Show => count > 1;
		/// <summary>
		/// Parses total as a double, so a null or non-numeric total throws; grade "45" with total
		/// "50" gives "45/50.00".
		/// </summary>
		public string GradeOverTotal => grade +"/"+ double.Parse(total).ToString("0.00");
		public string Description
		{
			get
			{
				if (string.IsNullOrEmpty(description))
					return "NO DESCRIPTION";

				return description.TrimEnd().TrimStart();
			}
		}
		public Xamarin.Forms.Thickness ReqPadding => count > 1 ? new Xamarin.Forms.Thickness(15, 5, 10, 5) : new Xamarin.Forms.Thickness(15, 0, 10, 0);
		#endregion

		public StudentModel Student { get; set; }
	}
}

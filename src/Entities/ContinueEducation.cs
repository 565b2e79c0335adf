/*
 * Entity recording one student's education progress within a ContinueEducationGroup. A row holds
 * optional text for each stage, from literacy classes through school grades, secondary, institute
 * and university years, plus a note. It links to Student and ContinueEducationGroup through two
 * required integer foreign keys.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace misatix.Entities
{
    public class ContinueEducation
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Every stage field is a free nullable string, so no type or range check applies to what
        /// is stored, and an empty stage is simply null.
        /// </summary>
        [Display(Name = "امية1")]
        public string? Illiteracy1 { get; set; }

        [Display(Name = "امية2")]
        public string? Illiteracy2 { get; set; }

        [Display(Name = "متابعة")]
        public string? FollowUp { get; set; }

        [Display(Name = "أولى")]
        public string? First { get; set; }

        [Display(Name = "ثانية")]
        public string? Second { get; set; }

        [Display(Name = "ثالث")]
        public string? Third { get; set; }

        [Display(Name = "رابع")]
        public string? Fourth { get; set; }

        [Display(Name = "خامس")]
        public string? Fifth { get; set; }

        [Display(Name = "سادس")]
        public string? Sixth { get; set; }

        [Display(Name = "سابع")]
        public string? Seventh { get; set; }

        [Display(Name = "ثامن")]
        public string? Eighth { get; set; }

        [Display(Name = "تاسع")]
        public string? Ninth { get; set; }

        [Display(Name = "أول")]
        public string? FirstSecondary { get; set; }

        [Display(Name = "ثاني")]
        public string? SecondSecondary { get; set; }

        /// <summary>
        /// This Display name repeats the one on Third. The Entity, Specialty and second-year labels
        /// below also repeat between institute and university, so the generated labels alone cannot
        /// tell these columns apart.
        /// </summary>
        [Display(Name = "ثالث")]
        public string? SecondaryThird { get; set; }

        [Display(Name = "الكيان")]
        public string? InstituteEntity { get; set; }

        [Display(Name = "التخصص")]
        public string? InstituteSpecialty { get; set; }

        [Display(Name = "اول")]
        public string? FirstInstitute { get; set; }

        [Display(Name = "ثاني")]
        public string? SecondInstitute { get; set; }

        [Display(Name = "ثالث")]
        public string? InstituteThird { get; set; }

        [Display(Name = "الكيان")]
        public string? UniversityEntity { get; set; }

        [Display(Name = "التخصص")]
        public string? UniversitySpecialty { get; set; }

        [Display(Name = "سنة1")]
        public string? UniversityYear1 { get; set; }

        [Display(Name = "سنة2")]
        public string? UniversityYear2 { get; set; }

        [Display(Name = "سنة3")]
        public string? UniversityYear3 { get; set; }

        [Display(Name = "سنة4")]
        public string? UniversityYear4 { get; set; }

        [Display(Name = "سنة5")]
        public string? UniversityYear5 { get; set; }

        [Display(Name = "ملاحظات")]
        public string? Note { get; set; }

        /// <summary>
        /// ForeignKey names the navigation property. Because this is a non-nullable int, every row
        /// must point to an existing Student.
        /// </summary>
        [ForeignKey("Student")]
        public int StudentId { get; set; }

        [ForeignKey("ContinueEducationGroup")]
        public int ContinueEducationGroupId { get; set; }

        public Student Student { get; set; }
        public ContinueEducationGroup ContinueEducationGroup { get; set; }
    }
}

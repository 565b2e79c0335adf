/*
 * Group under which ContinueEducation rows are collected, with a name, date, area and note.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace misatix.Entities
{
    public class ContinueEducationGroup
    {
        [Key]
        public int Id { get; set; }

        [Display(Name = "الاسم")]
        public string? Name { get; set; }

        /// <summary>
        /// Stored as a date-only column, so any time of day is dropped.
        /// </summary>
        [Column(TypeName = "date")]
        [Display(Name = "التاريخ")]
        public DateTime Date { get; set; }

        [Display(Name = "المنطقة")]
        public string? City { get; set; }

        [Display(Name = "ملاحظات")]
        public string? Note{ get; set; }

        public ICollection<ContinueEducation> ContinueEducation { get; set; }
    }
}

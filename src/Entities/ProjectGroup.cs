/*
 * Group collecting Project rows, with a date-only Date column, an area and a note.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace misatix.Entities
{
    public class ProjectGroup
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Unlike the other group names, Name has no ?, so it is required when nullable reference
        /// types are enabled.
        /// </summary>
        [Display(Name = "الاسم")]
        public string Name { get; set; }

        [Column(TypeName = "date")]
        [Display(Name = "التاريخ")]
        public DateTime Date { get; set; }

        [Display(Name = "المنطقة")]
        public string? City { get; set; }

        [Display(Name = "ملاحظات")]
        public string? Note { get; set; }

        public ICollection<Project> Project { get; set; }
    }
}

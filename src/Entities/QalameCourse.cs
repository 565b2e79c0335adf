/*
 * Course grouping Qalame result rows, with a name, an area, a note and a Date stored as a
 * date-only column.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace misatix.Entities
{
    public class QalameCourse
    {
        [Key]
        public int Id { get; set; }

        [Display(Name = "الاسم")]
        public string? Name { get; set; }

        [Column(TypeName = "date")]
        [Display(Name = "التاريخ")]
        public DateTime Date { get; set; }

        [Display(Name = "المنطقة")]
        public string? City{ get; set; }

        [Display(Name = "ملاحظات")]
        public string? Note { get; set; }

        /// <summary>
        /// Inverse side of Qalame.QalameCourse.
        /// </summary>
        public ICollection<Qalame> Qalame { get; set; }
    }
}

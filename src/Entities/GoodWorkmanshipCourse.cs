/*
 * Course entity grouping GoodWorkmanship result rows, with a name, date, area, type and note, and
 * an optional link to another GoodWorkmanshipCourse.
 */
using misatix.Enums;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace misatix.Entities
{
    public class GoodWorkmanshipCourse
    {
        [Key]
        public int Id { get; set; }

        [Display(Name = "الاسم")]
        public string? Name { get; set; }

        [Column(TypeName = "date")]
        [Display(Name = "التاريخ")]
        public DateTime Date { get; set; }

        [Display(Name = "المنطقة")]
        public string? City { get; set; }

        [Display(Name = "النوع")]
        public TypeGoodWorkmanship Type { get; set; }

        [Display(Name = "ملاحظات")]
        public string? Note { get; set; }

        /// <summary>
        /// This is a self-reference. It is nullable, so a course may have no parent Course, and
        /// ForeignKey ties it to the Course navigation below.
        /// </summary>
        [ForeignKey("Course")]
        public int? GoodWorkmanshipCourseId { get; set; }

        public GoodWorkmanshipCourse Course { get; set; }

        public ICollection<GoodWorkmanship> GoodWorkmanship { get; set; }
        
    }

}

/*
 * Entity holding one student's marks in one GoodWorkmanshipCourse, with required links to both.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace misatix.Entities
{
    public class GoodWorkmanship
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// The label numbers are display text only, and no attribute bounds the values. Result is
        /// stored rather than computed here, though 10 + 30 + 60 matches its 100.
        /// </summary>
        [Display(Name = "حضور 10")]
        public int? Attendees { get; set; } // 10

        [Display(Name = "واجب 30")]
        public int? Duties { get; set; } // 30

        [Display(Name = "امتحان 60")]
        public int? Exam { get; set; } // 60

        [Display(Name = "النتيجة 100")]
        public int? Result { get; set; } // 100

        [Display(Name = "غياب")]
        public string? Absence { get; set; }

        [ForeignKey("Student")]
        public int StudentId { get; set; }

        [ForeignKey("GoodWorkmanshipCourse")]
        public int GoodWorkmanshipCourseId { get; set; }


        public Student Student { get; set; }
        public GoodWorkmanshipCourse GoodWorkmanshipCourse { get; set; }
    }
}

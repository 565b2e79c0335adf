/*
 * Entity holding one student's marks in one QalameCourse, linked to both through required integer
 * foreign keys.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace misatix.Entities
{
    public class Qalame
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Label numbers are display text only, and no attribute enforces them. The first six sum
        /// to 100 (10 + 10 + 10 + 20 + 20 + 30), while Writing and Interview each show 100 on their
        /// own.
        /// </summary>
        [Display(Name = "الواجبات 10")]
        public int? Duties { get; set; }

        [Display(Name = "المشاركة 10")]
        public int? Participate { get; set; }

        [Display(Name = "الحضور 10")]
        public int? Attendees { get; set; }

        [Display(Name = "الاختبار 20")]
        public int? Quiz { get; set; }

        [Display(Name = "القراءة 20")]
        public int? Reading { get; set; }

        [Display(Name = "الامتحان 30")]
        public int? Exam { get; set; }

        [Display(Name = "الكتابة 100")]
        public int? Writing { get; set; }

        [Display(Name = "المقابلة 100")]
        public int? Interview { get; set; }

        /// <summary>
        /// FinalResult is a stored column, and nothing in this entity derives it from the parts.
        /// </summary>
        [Display(Name = "النتيجة النهائية 100")]
        public int? FinalResult { get; set; }

        [Display(Name = "اجمالي الغياب")]
        public int? TotalAbsence { get; set; }

        [ForeignKey("Student")]
        public int StudentId { get; set; }

        [ForeignKey("QalameCourse")]
        public int QalameCourseId { get; set; }

        public Student Student { get; set; }
        public QalameCourse QalameCourse { get; set; }
    }
}

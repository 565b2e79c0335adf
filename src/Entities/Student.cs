/*
 * Student entity that every program result row points to. Its four collections are the inverse
 * side of the Student navigation in GoodWorkmanship, Project, ContinueEducation and Qalame, so a
 * student can appear in many groups or courses of each program.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace misatix.Entities
{
    public class Student
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// This is the only text field without ?, so with nullable reference types enabled it maps
        /// to a NOT NULL column.
        /// </summary>
        [Display(Name = "الاسم الرباعي")]
        public string Name { get; set; }

        [Display(Name = "تلفون")]
        public string? Phone { get; set; }

        [Display(Name = "وتس")]
        public string? Whatsapp { get; set; }

        [Display(Name = "تلفون ولي الأمر")]
        public string? PhoneGuardian { get; set; }

        [Display(Name = "المحافظة")]
        public string? Governorate { get; set; }

        [Display(Name = "المديرية")]
        public string? Directorate { get; set; }

        [Display(Name = "المدينة/القرية")]
        public string? City { get; set; }

        /// <summary>
        /// Both dates here are nullable and date-only, so a missing date is stored as null and any
        /// time part is dropped.
        /// </summary>
        [Column(TypeName = "date")]
        [Display(Name = "تاريخ الميلاد")]
        public DateTime? DateBirth { get; set; }

        [Display(Name = "الوظيفة")]
        public string? Job { get; set; }

        [Display(Name = "السنة الدراسية")]
        public string? AcademicYear { get; set; }

        [Display(Name = "سنة التخرج")]
        public string? GraduationYear { get; set; }

        [Display(Name = "الملاحظات")]
        public string? Note { get; set; }

        [Column(TypeName = "date")]
        [Display(Name = "وقت الاضافة")]
        public DateTime? DateOfRegistration { get; set; }

        public ICollection<GoodWorkmanship> GoodWorkmanships { get; set; }
        public ICollection<Project> Projects { get; set; }
        public ICollection<ContinueEducation> ContinueEducations { get; set; }
        public ICollection<Qalame> Qalames { get; set; } 
    }
}

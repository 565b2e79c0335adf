/*
 * Entity recording one student's project within a ProjectGroup: contract date, what is requested,
 * sponsor, loan amount, note and stop reason.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace misatix.Entities
{
    public class Project
    {
        [Key]
        public int Id { get; set; }

        /// <summary>
        /// Name, Required and SponsorName lack the ?, so with nullable reference types enabled EF
        /// Core maps them as NOT NULL columns, unlike the optional fields.
        /// </summary>
        [Display(Name = "المشروع")]
        public string Name { get; set; }

        [Column(TypeName = "date")]
        [Display(Name = "تاريخ توقيع العقد")]
        public DateTime? ContractSigningDate { get; set; }

        [Display(Name = "المطلوب")]
        public string Required { get; set; }

        [Display(Name = "اسم الداعم")]
        public string SponsorName { get; set; }

        [Display(Name = "مبلغ القرض ر.س")]
        public double? LoanAmount { get; set; }

        [Display(Name = "ملاحظات")]
        public string? Note { get; set; }

        [Display(Name = "سبب التوقف")]
        public string? ReasonOfStop { get; set; }

        [ForeignKey("Student")]
        public int StudentId { get; set; }

        [ForeignKey("ProjectGroup")]
        public int ProjectGroupId { get; set; }

        public Student Student { get; set; }
        public ProjectGroup ProjectGroup { get; set; }
    }
}

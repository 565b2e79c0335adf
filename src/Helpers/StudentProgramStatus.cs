using System;

namespace misatix.Helpers
{
    // هذا الكلاس يمثل صف واحد في جدولنا المجمع
    public class StudentProgramStatus
    {
        /// <summary>
        /// The student's Id, not a program or course id, so several rows can share one Id.
        /// </summary>
        public int Id { get; set; } // ID الطالب

        // بيانات البرنامج
        public string ProgramName { get; set; } // اسم البرنامج (قلم، مشروع...)
        /// <summary>
        /// A row can exist with IsEnrolled false, so the course fields can stay empty for programs
        /// the student has not joined.
        /// </summary>
        public bool IsEnrolled { get; set; } // هل هو ضمن هذا البرنامج؟

        // بيانات الدورة الخاصة بهذا البرنامج
        public string CourseName { get; set; }
        public DateTime? CourseDate { get; set; }
        public string City { get; set; }

        // ملاحظة خاصة بعضوية هذا الطالب في هذا البرنامج
        public string Note { get; set; }
    }
}

/*
 * Lists, adds and edits the Qalame records of one QalameCourse, each tied to a Student. Index
 * filters by the course id and loads each Student. Create inserts a new Student together with the
 * new Qalame. Edit copies the posted student fields and the score fields onto the stored rows and
 * then redirects to the course's list.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using OfficeOpenXml;
using misatix.Data;
using misatix.Entities;
using misatix.Helpers;

namespace misatix.Controllers
{
    public class QalameController : Controller
    {
        private readonly MisatixDbContext _context;

        public QalameController(MisatixDbContext context)
        {
            _context = context;
        }

       
        public async Task<IActionResult> Index(int id)
        {
            // Kept in ViewBag so the view has the course id even when the list is empty.
            ViewBag.QalameCourseId = id;
            var qalames = await _context.Qalame.Where(a=>a.QalameCourseId==id).Include(a=>a.Student).ToListAsync();
            return View(qalames);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(Student student, Qalame qalame)
        {
            // Setting the navigation makes EF insert the student and fill in the Qalame's foreign
            // key in the same SaveChangesAsync.
            qalame.Student = student;
            await _context.Qalame.AddAsync(qalame);
            await _context.SaveChangesAsync();
            return RedirectToAction("Index", new { id = qalame.QalameCourseId });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int StudentId,int QalameId, Student studentDTO, Qalame qalameDTO)
        {
            // FirstAsync throws when StudentId matches no row, so the request fails before any
            // field changes.
            var student= await _context.Students.Where(a=>a.Id==StudentId).FirstAsync();
            student.Name = studentDTO.Name;
            student.Phone = studentDTO.Phone;
            student.Whatsapp = studentDTO.Whatsapp;
            student.PhoneGuardian = studentDTO.PhoneGuardian;
            student.Governorate = studentDTO.Governorate;
            student.Directorate = studentDTO.Directorate;
            student.City = studentDTO.City;
            student.DateBirth = studentDTO.DateBirth;
            student.Job = studentDTO.Job;
            student.AcademicYear = studentDTO.AcademicYear;
            student.GraduationYear = studentDTO.GraduationYear;
            student.Note = studentDTO.Note;

            // Only the score and absence fields are copied. QalameCourseId keeps its stored value,
            // so the redirect returns to the original course.
            var qalame = await _context.Qalame.Where(a => a.Id == QalameId).FirstAsync();
            qalame.Duties=qalameDTO.Duties;
            qalame.Participate=qalameDTO.Participate;
            qalame.Attendees=qalameDTO.Attendees;
            qalame.Quiz=qalameDTO.Quiz;
            qalame.Reading=qalameDTO.Reading;
            qalame.Exam=qalameDTO.Exam;
            qalame.Writing=qalameDTO.Writing;
            qalame.Interview=qalameDTO.Interview;
            qalame.FinalResult = qalameDTO.FinalResult;
            qalame.TotalAbsence = qalameDTO.TotalAbsence;

            // Both rows are tracked from the queries above. Update marks all their columns as
            // modified, and one SaveChangesAsync saves both.
            _context.Students.Update(student);
            _context.Qalame.Update(qalame);
            await _context.SaveChangesAsync();
            return RedirectToAction("Index", new { id = qalame.QalameCourseId });
        }
    }
}

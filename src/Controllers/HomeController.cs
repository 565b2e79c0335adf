/*
 * An authorised MVC controller lets a user pick one programme enrolment of a student from a
 * dropdown, shows that student's status in each programme as a table, and exports the same table
 * as a workbook. Index builds the dropdown from every student and their enrolments. When an id is
 * given, it loads the student, optionally puts the chosen programme's record into ViewBag through
 * GetStudentProgramStatus, and renders the rows from GetProgramRows. ExportExcel reuses
 * GetProgramRows, so the workbook and the table show the same rows. Views receive data only
 * through ViewBag entries set before View is returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using misatix.Data;
using misatix.Entities;
using misatix.Enums;
using misatix.Helpers;
using OfficeOpenXml;

namespace misatix.Controllers
{
    /// <summary>
    /// Set on the class, so every action here requires an authenticated user.
    /// </summary>
    [Authorize]
    public class HomeController : Controller
    {
        /// <summary>
        /// Injected per request; all queries of one request share this context.
        /// </summary>
        private readonly MisatixDbContext _context;

        public HomeController(MisatixDbContext context)
        {
            _context = context;
        }

        /// <summary>
        /// Both parameters are optional; without an id, the page shows only the dropdown over an
        /// empty table.
        /// </summary>
        public async Task<IActionResult> Index(int? id, ProgramType? program)
        {
            ViewBag.id = id;
            ViewBag.program = program;
            // ToListAsync runs first, so the SelectMany projection works in memory on the loaded
            // navigation collections. A student yields from zero to five items and does not appear
            // if enrolled in nothing. Each Value joins the id and the programme name with '|',
            // e.g. "7|Qalame".
            var list = (await _context.Students.Include(a => a.GoodWorkmanships).ThenInclude(g => g.GoodWorkmanshipCourse).ThenInclude(gc => gc.Course)
                .Include(a => a.Qalames).ThenInclude(q => q.QalameCourse)

                .Include(a => a.ContinueEducations).ThenInclude(c => c.ContinueEducationGroup)
                .Include(a => a.Projects).ToListAsync()).SelectMany(s =>
             {
                 var items = new List<SelectListItem>();
                 if (s.Qalames.Any())
                 {
                     // Only the first Qalame record is listed, even when a student has several.
                     var item = s.Qalames.FirstOrDefault();
                     items.Add(new SelectListItem
                     {
                         Value = $"{s.Id}|{ProgramType.Qalame}",
                         Text = $"{s.Name} - {item.QalameCourse.Name} - {item.QalameCourse.Date:yyyy-MM}"
                     });
                 }
                 // A diploma is recognised by its course having a parent GoodWorkmanshipCourseId,
                 // and its text shows the linked Course's name.
                 var goodWorkmanship_Diploma = s.GoodWorkmanships.FirstOrDefault(g => g.GoodWorkmanshipCourse.GoodWorkmanshipCourseId != null);
                 if (goodWorkmanship_Diploma != null)
                 {
                     items.Add(new SelectListItem
                     {
                         Value = $"{s.Id}|{ProgramType.GoodWorkmanship_Diploma}",
                         Text = $"{s.Name} -{ProgramType.GoodWorkmanship_Diploma}- {goodWorkmanship_Diploma.GoodWorkmanshipCourse.Course.Name} - {goodWorkmanship_Diploma.GoodWorkmanshipCourse.Date:yyyy-MM}"
                     });
                 }
                 // A plain course needs type Course and no parent; a record matching neither this
                 // nor the diploma test gets no item.
                 var GoodWorkmanship_Course = s.GoodWorkmanships.FirstOrDefault(g => g.GoodWorkmanshipCourse.Type == TypeGoodWorkmanship.Course && g.GoodWorkmanshipCourse.GoodWorkmanshipCourseId == null);
                 if (GoodWorkmanship_Course != null)
                 {
                     items.Add(new SelectListItem
                     {
                         Value = $"{s.Id}|{ProgramType.GoodWorkmanship_Course}",
                         Text = $"{s.Name} -{ProgramType.GoodWorkmanship_Course}- {GoodWorkmanship_Course.GoodWorkmanshipCourse.Name} - {GoodWorkmanship_Course.GoodWorkmanshipCourse.Date:yyyy-MM}"
                     });
                 }
                 var ContinueEducation = s.ContinueEducations.FirstOrDefault();
                 if (ContinueEducation != null)
                 {
                     items.Add(new SelectListItem
                     {
                         Value = $"{s.Id}|{ProgramType.ContinueEducation}",
                         Text = $"{s.Name} -{ProgramType.ContinueEducation}- {ContinueEducation.ContinueEducationGroup.Name} - {ContinueEducation.ContinueEducationGroup.Date:yyyy-MM}"
                     });
                 }
                 // ProjectGroup is not included above, so this text uses only the project's own
                 // name and contract-signing date.
                 var Project = s.Projects.FirstOrDefault();
                 if (Project != null)
                 {
                     items.Add(new SelectListItem
                     {
                         Value = $"{s.Id}|{ProgramType.Project}",
                         Text = $"{s.Name} -{ProgramType.Project}- {Project.Name} - {Project.ContractSigningDate:yyyy-MM}"
                     });
                 }
                 return items;
             }).ToList();
            ViewBag.students = list;

            if (id != null)
            {
                // May be null for an unknown id; the rows below are still built, all with
                // IsEnrolled false.
                ViewBag.student = await _context.Students.Where(a => a.Id == id).FirstOrDefaultAsync();

                // The chosen programme's record is loaded only when a valid programme is given.
                if (program != null)
                    await GetStudentProgramStatus(id.Value, program.Value);
                return View(await GetProgramRows(id.Value));
            }
            ViewBag.student = null;
            // An empty list rather than null, so the view can iterate the model unconditionally.
            return View(new List<StudentProgramStatus>());
        }

        /// <summary>
        /// The rows of the Home table: one per programme, held by the student or not.
        /// </summary>
        private async Task<List<StudentProgramStatus>> GetProgramRows(int id)
        {
            // Each programme is a separate query that takes the first match. Selecting the
            // navigation makes EF join it without an Include.
            var qalame = await _context.Qalame.Where(a => a.StudentId == id).Select(a => a.QalameCourse).FirstOrDefaultAsync();
            var project = await _context.Project.Where(a => a.StudentId == id).Include(a => a.ProjectGroup).FirstOrDefaultAsync();
            var continueEducation = await _context.ContinueEducation.Where(a => a.StudentId == id).Include(a => a.ContinueEducationGroup).FirstOrDefaultAsync();
            var course = await _context.GoodWorkmanship.Where(a => a.StudentId == id && a.GoodWorkmanshipCourse.Type == TypeGoodWorkmanship.Course && a.GoodWorkmanshipCourse.GoodWorkmanshipCourseId == null)
                .Select(a => a.GoodWorkmanshipCourse).FirstOrDefaultAsync();
            // Name, Date and City in the diploma row come from the linked Course, not from the
            // GoodWorkmanshipCourse the dropdown shows.
            var diploma = await _context.GoodWorkmanship.Where(a => a.StudentId == id && a.GoodWorkmanshipCourse.GoodWorkmanshipCourseId != null)
                .Select(a => a.GoodWorkmanshipCourse.Course).FirstOrDefaultAsync();

            // A local function captures id, so every row carries the student id; the note defaults
            // to null for programmes without one.
            StudentProgramStatus Row(ProgramType program, bool isEnrolled, string? courseName, DateTime? courseDate, string? city, string? note = null) => new StudentProgramStatus
            {
                Id = id,
                ProgramName = program.ToString(),
                IsEnrolled = isEnrolled,
                CourseName = courseName,
                CourseDate = courseDate,
                City = city,
                Note = note
            };

            // Always exactly five rows in this fixed order, enrolled or not; rows without
            // enrolment hold nulls apart from the name and the flag.
            return new List<StudentProgramStatus>
            {
                Row(ProgramType.Qalame, qalame != null, qalame?.Name, qalame?.Date, qalame?.City),
                Row(ProgramType.Project, project != null, project?.ProjectGroup.Name, project?.ProjectGroup.Date, project?.ProjectGroup.City, project?.Note),
                Row(ProgramType.ContinueEducation, continueEducation != null, continueEducation?.ContinueEducationGroup.Name, continueEducation?.ContinueEducationGroup.Date, continueEducation?.ContinueEducationGroup.City, continueEducation?.Note),
                Row(ProgramType.GoodWorkmanship_Course, course != null, course?.Name, course?.Date, course?.City),
                Row(ProgramType.GoodWorkmanship_Diploma, diploma != null, diploma?.Name, diploma?.Date, diploma?.City)
            };
        }

        /// <summary>
        /// The Home table of one student as a workbook.
        /// </summary>
        public async Task<IActionResult> ExportExcel(int id)
        {
            // FindAsync gives null for an unknown id; the name column is then left blank, but the
            // five rows are still written.
            var student = await _context.Students.FindAsync(id);
            var rows = await GetProgramRows(id);

            // The package is disposed when the method returns, after GetAsByteArray has produced
            // the bytes.
            using var package = new ExcelPackage();
            var worksheet = package.Workbook.Worksheets.Add("Students");
            // Eight headers whose order must match the eight columns written in the loop below.
            string[] headers = { "رقم الطالب", "الاسم", "البرنامج", "مسجل", "الدورة / المجموعة", "التاريخ", "المنطقة", "ملاحظات" };
            for (int col = 0; col < headers.Length; col++)
            {
                // Cell addresses are 1-based, hence col + 1.
                worksheet.Cells[1, col + 1].Value = headers[col];
            }
            // Row 1 holds the headers, so list entry 0 goes to sheet row 2.
            for (int row = 0; row < rows.Count; row++)
            {
                var entry = rows[row];
                worksheet.Cells[row + 2, 1].Value = entry.Id;
                worksheet.Cells[row + 2, 2].Value = student?.Name;
                worksheet.Cells[row + 2, 3].Value = entry.ProgramName;
                // The flag is written as one of two text labels, not as a boolean cell.
                worksheet.Cells[row + 2, 4].Value = entry.IsEnrolled ? "نعم" : "لا";
                worksheet.Cells[row + 2, 5].Value = entry.CourseName;
                // Stored as text in yyyy-MM-dd form; a null date leaves the cell empty.
                worksheet.Cells[row + 2, 6].Value = entry.CourseDate?.ToString("yyyy-MM-dd");
                worksheet.Cells[row + 2, 7].Value = entry.City;
                worksheet.Cells[row + 2, 8].Value = entry.Note;
            }

            // The download name is the same for every student.
            return File(package.GetAsByteArray(), "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet", "StudentsReport.xlsx");
        }

        /// <summary>
        /// Sets at most one ViewBag entry, and its key depends on the programme; a value matching
        /// no branch sets nothing. It must be awaited before View is returned.
        /// </summary>
        public async Task GetStudentProgramStatus(int id, ProgramType program)
        {
            if (program == ProgramType.Qalame)
            {
                var qalame = await _context.Qalame.Where(a => a.StudentId == id).Include(a => a.QalameCourse).FirstOrDefaultAsync();
                ViewBag.qalame = qalame;
            }
            else if (program == ProgramType.Project)
            {
                var Project = await _context.Project.Where(a => a.StudentId == id).Include(a => a.ProjectGroup).FirstOrDefaultAsync();
                ViewBag.Project = Project;
            }
            else if (program == ProgramType.ContinueEducation)
            {
                var ContinueEducation = await _context.ContinueEducation.Where(a => a.StudentId == id).Include(a => a.ContinueEducationGroup).FirstOrDefaultAsync();
                ViewBag.ContinueEducation = ContinueEducation;
            }
            else if (program == ProgramType.GoodWorkmanship_Course)
            {
                // Uses the same plain-course filter as the dropdown and GetProgramRows.
                var GoodWorkmanship = await _context.GoodWorkmanship.Where(a => a.StudentId == id && a.GoodWorkmanshipCourse.Type == TypeGoodWorkmanship.Course && a.GoodWorkmanshipCourse.GoodWorkmanshipCourseId == null).Include(a => a.GoodWorkmanshipCourse).FirstOrDefaultAsync();
                ViewBag.GoodWorkmanship = GoodWorkmanship;
            }
            else if (program == ProgramType.GoodWorkmanship_Diploma)
            {
                // This branch loads all of the student's GoodWorkmanship records, with their
                // courses and linked Courses, as a list rather than a single record.
                var GoodWorkmanship = await _context.GoodWorkmanship.Where(a => a.StudentId == id).Include(a => a.GoodWorkmanshipCourse).ThenInclude(a => a.Course).ToListAsync();
                ViewBag.GoodWorkmanship_Diploma = GoodWorkmanship;
            }

        }
    }
}

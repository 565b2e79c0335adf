/*
 * Manages Qalame courses and imports a course's students and their scores from a two-sheet Excel
 * workbook. ExportExel builds Student objects from the first sheet. It then builds one Qalame per
 * row of the second sheet and links each to a student whose normalized name matches. Only the
 * Qalame list is added, and the students it references are inserted with it in one
 * SaveChangesAsync. Any exception leaves the database unchanged and shows an error message.
 * Create, Edit and Delete handle the course rows themselves.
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
    public class QalameCoursesController : Controller
    {
        private readonly MisatixDbContext _context;

        public QalameCoursesController(MisatixDbContext context)
        {
            _context = context;
        }

       
        public async Task<IActionResult> Index()
        {
            return View(await _context.QalameCourse.ToListAsync());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ExportExel(int id, IFormFile? fileExel)
        {
            // An unknown course returns 404 before the upload is touched.
            var exists = await _context.QalameCourse.AnyAsync(a => a.Id == id);
            if (!exists)
            {
                return NotFound();
            }

            // A missing or empty upload sends the user back to the course list with a TempData
            // error.
            if (fileExel == null || fileExel.Length == 0)
            {
                TempData["Error"] = "الرجاء اختيار ملف Excel.";
                return RedirectToAction("Index");
            }

            try
            {
                // The upload is fully buffered in memory and disposed when the try block ends.
                using var stream = new MemoryStream();
                await fileExel.CopyToAsync(stream);

                // EPPlus needs LicenseContext set before a package is opened. The setting is
                // static, so it applies to the whole process.
                ExcelPackage.LicenseContext = OfficeOpenXml.LicenseContext.Commercial;

                using (ExcelPackage package = new ExcelPackage(stream))
                {
                    // =========================
                    // ورقة الطلبة
                    // =========================
                    var worksheetStudent = package.Workbook.Worksheets[0];
                    // The used range is null on an empty sheet, which makes this line throw into
                    // the catch.
                    int rowCount = worksheetStudent.Dimension.Rows;

                    List<Student> studentList = new List<Student>();

                    // Students start at row 3, with the name in column B. Rows whose name cell is
                    // empty are skipped.
                    for (int row = 3; row <= rowCount; row++)
                    {
                        string misatix = worksheetStudent.Cells[row, 2].Text;

                        if (!string.IsNullOrEmpty(misatix))
                        {
                            // DateOfRegistration is the server's local import time and is not
                            // taken from the sheet.
                            Student student = new Student
                            {
                                Name = worksheetStudent.Cells[row, 2].Text,
                                Phone = worksheetStudent.Cells[row, 3].Text,
                                Whatsapp = worksheetStudent.Cells[row, 4].Text,
                                PhoneGuardian = worksheetStudent.Cells[row, 5].Text,
                                Governorate = worksheetStudent.Cells[row, 6].Text,
                                Directorate = worksheetStudent.Cells[row, 7].Text,
                                City = worksheetStudent.Cells[row, 8].Text,
                                DateBirth = DateHelper.TryParseDate(worksheetStudent.Cells[row, 9].Text),
                                Job = worksheetStudent.Cells[row, 10].Text,
                                AcademicYear = worksheetStudent.Cells[row, 11].Text,
                                GraduationYear = worksheetStudent.Cells[row, 12].Text,
                                Note = worksheetStudent.Cells[row, 13].Text,
                                DateOfRegistration = DateTime.Now
                            };

                            studentList.Add(student);
                        }
                    }

                    // =========================
                    // ورقة الدرجات
                    // =========================
                    var worksheetQalame = package.Workbook.Worksheets[1];
                    // A null used range on an empty second sheet also throws here, and the catch
                    // handles it.
                    int rowCount1 = worksheetQalame.Dimension.Rows;

                    List<Qalame> qalameList = new List<Qalame>();

                    // Score rows start at row 4. Column B is the student's name, columns C to J
                    // are read with ParseNullableInt, and columns K and L are read with
                    // ParseIntOrZero.
                    for (int row = 4; row <= rowCount1; row++)
                    {
                        string studentName = worksheetQalame.Cells[row, 2].Text; // اسم الطالب
                        if (!string.IsNullOrEmpty(studentName))
                        {
                            // Both the sheet name and every candidate name pass through
                            // NormalizeArabic, so they are compared in the same form.
                            string normalizedInput = ArabicHelper.NormalizeArabic(studentName);

                            // First picks the earliest matching student in sheet order. If no name
                            // matches, it throws, and the catch shows the message about names on
                            // the second sheet. Rows that name the same student share one Student
                            // object, which gives one inserted student row.
                            Qalame qalame = new Qalame
                            {

                                Duties = ExcelHelper.ParseNullableInt(worksheetQalame.Cells[row, 3].Text),
                                Participate = ExcelHelper.ParseNullableInt(worksheetQalame.Cells[row, 4].Text),
                                Attendees = ExcelHelper.ParseNullableInt(worksheetQalame.Cells[row, 5].Text),
                                Quiz = ExcelHelper.ParseNullableInt(worksheetQalame.Cells[row, 6].Text),
                                Reading = ExcelHelper.ParseNullableInt(worksheetQalame.Cells[row, 7].Text),
                                Exam = ExcelHelper.ParseNullableInt(worksheetQalame.Cells[row, 8].Text),
                                Writing = ExcelHelper.ParseNullableInt(worksheetQalame.Cells[row, 9].Text),
                                Interview = ExcelHelper.ParseNullableInt(worksheetQalame.Cells[row, 10].Text),
                                FinalResult = ExcelHelper.ParseIntOrZero(worksheetQalame.Cells[row, 11].Text),
                                TotalAbsence = ExcelHelper.ParseIntOrZero(worksheetQalame.Cells[row, 12].Text),
                                QalameCourseId = id,
                                Student = studentList.Where(a => ArabicHelper.NormalizeArabic(a.Name) == normalizedInput).First()

                            };
                            qalameList.Add(qalame);
                        }

                    }
                    // Students are saved only through a Qalame's Student navigation, so a student
                    // who has no score row is not inserted.
                    await _context.Qalame.AddRangeAsync(qalameList);
                    await _context.SaveChangesAsync();
                }

                // On success, the user is taken to the Qalame list for this course.
                TempData["Success"] = "تم استيراد البيانات بنجاح.";
                return RedirectToAction("Index","Qalame",new {id=id});
            }

            catch (Exception)
            {
                // Reached on any failure before or during the single save, so no partial import is
                // kept.
                TempData["Error"] = "تعذر استيراد البيانات. تحقق من الملف ومن أن كل اسم في الورقة الثانية موجود في ورقة الطلبة.";
                return RedirectToAction("Index");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(QalameCourse qalameCourse)
        {
            // The posted course is inserted as bound, and the user returns to the list.
            _context.Add(qalameCourse);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

      
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, QalameCourse qalameCourse)
        {
            // A mismatch between the route id and the posted Id returns 404 without saving.
            if (id != qalameCourse.Id)
            {
                return NotFound();
            }

            try
            {
                // Update marks every column of the posted object as modified, replacing all stored
                // values.
                _context.Update(qalameCourse);
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // After a concurrency error, a missing row gives 404; any other cause is rethrown.
                if (!QalameCourseExists(qalameCourse.Id))
                {
                    return NotFound();
                }
                else
                {
                    throw;
                }
            }
            return RedirectToAction(nameof(Index));
        }

        
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // For an unknown id nothing is removed, the save writes nothing, and the redirect
            // still happens.
            var qalameCourse = await _context.QalameCourse.FindAsync(id);
            if (qalameCourse != null)
            {
                _context.QalameCourse.Remove(qalameCourse);
            }

            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// Synchronous existence check, used only by Edit's concurrency handler.
        /// </summary>
        private bool QalameCourseExists(int id)
        {
            return _context.QalameCourse.Any(e => e.Id == id);
        }
    }
}

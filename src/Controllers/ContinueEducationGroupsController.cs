/*
 * Manages groups of education-progress records and bulk-loads a group's records from an uploaded
 * Excel workbook. ExportExel reads students from the first worksheet and progress rows from the
 * second. It links each progress row to a student by normalized name and saves everything in one
 * call. Create, Edit and Delete maintain the groups themselves and redirect back to the group
 * list, while a successful import redirects to the imported group's record list.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using misatix.Data;
using misatix.Entities;
using misatix.Enums;
using misatix.Helpers;
using OfficeOpenXml;

namespace misatix.Controllers
{

    public class ContinueEducationGroupsController : Controller
    {
        private readonly MisatixDbContext _context;
        public ContinueEducationGroupsController(MisatixDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index()
        {
            var continueEducationGroups = await _context.ContinueEducationGroup.ToListAsync();
            return View(continueEducationGroups);
        }

        [HttpPost]
        public async Task<IActionResult> ExportExel(int id, IFormFile fileExel)
        {
            // The group is checked first, so an unknown id returns 404 before the file is read.
            var exists = await _context.ContinueEducationGroup.AnyAsync(a => a.Id == id);
            if (!exists) { return NotFound(); }

            if (fileExel == null || fileExel.Length == 0)
            {
                TempData["Error"] = "الرجاء اختيار ملف Excel.";
                return RedirectToAction("Index");
            }
            try
            {
                using (var stream = new MemoryStream())
                {
                    await fileExel.CopyToAsync(stream);
                    // EPPlus needs a license context set before a package is created; the setting
                    // is static and applies to the whole process.
                    ExcelPackage.LicenseContext = LicenseContext.Commercial;

                    using (var package = new ExcelPackage(stream))
                    {

                        var worksheet1 = package.Workbook.Worksheets[0];
                        // Dimension is the sheet's used range and bounds the loop below; on a
                        // sheet with no cells it is null, so this line throws and control goes to
                        // the catch.
                        var rowCount = worksheet1.Dimension.Rows;
                        var students = new List<Student>();

                        // Student rows start at row 3. Columns 2 to 13 map in order to name,
                        // phone, WhatsApp, guardian phone, governorate, directorate, city, birth
                        // date, job, academic year, graduation year and note. A row with an empty
                        // name cell is skipped.
                        for (int row = 3; row <= rowCount; row++)
                        {
                            var studentName = worksheet1.Cells[row, 2].Text;
                            if (!string.IsNullOrEmpty(studentName))
                            {
                                // DateOfRegistration is the import time, not a value from the
                                // sheet.
                                var student = new Student
                                {
                                    Name = worksheet1.Cells[row, 2].Text,
                                    Phone = worksheet1.Cells[row, 3].Text,
                                    Whatsapp = worksheet1.Cells[row, 4].Text,
                                    PhoneGuardian = worksheet1.Cells[row, 5].Text,
                                    Governorate = worksheet1.Cells[row, 6].Text,
                                    Directorate = worksheet1.Cells[row, 7].Text,
                                    City = worksheet1.Cells[row, 8].Text,
                                    DateBirth = DateHelper.TryParseDate(worksheet1.Cells[row, 9].Text),
                                    Job = worksheet1.Cells[row, 10].Text,
                                    AcademicYear = worksheet1.Cells[row, 11].Text,
                                    GraduationYear = worksheet1.Cells[row, 12].Text,
                                    Note = worksheet1.Cells[row, 13].Text,
                                    DateOfRegistration = DateTime.Now,
                                };

                                // This list is only a lookup for the second sheet; a student is
                                // saved only when some progress row refers to it through the
                                // navigation set below.
                                students.Add(student);
                            }
                        }

                        var worksheet2 = package.Workbook.Worksheets[1];
                        var rowCount2 = worksheet2.Dimension.Rows;
                        List<ContinueEducation> continueEducations = new List<ContinueEducation>();
                        // Progress rows start at row 4. Column 2 holds the student name, used only
                        // for matching, and columns 3 to 30 map in order to the fields from
                        // Illiteracy1 to Note. For example, column 3 becomes Illiteracy1 and
                        // column 30 becomes Note.
                        for (int row = 4; row <= rowCount2; row++)
                        {
                            var studentName = worksheet2.Cells[row, 2].Text;
                            if (!string.IsNullOrEmpty(studentName))
                            {
                                // Both sides of the match go through ArabicHelper.NormalizeArabic,
                                // so names whose sheet text differs but normalizes to the same
                                // string still match.
                                string normalizedInput = ArabicHelper.NormalizeArabic(studentName);

                                // First throws when no student name normalizes to the same value,
                                // which aborts the whole import through the catch. With several
                                // matches the earliest row of the first sheet wins. Two progress
                                // rows matching one name share the same Student instance, so that
                                // student is inserted once.
                                var continueEducation = new ContinueEducation
                                {
                                    Illiteracy1 = worksheet2.Cells[row, 3].Text,
                                    Illiteracy2 = worksheet2.Cells[row, 4].Text,
                                    FollowUp = worksheet2.Cells[row, 5].Text,
                                    First = worksheet2.Cells[row, 6].Text,
                                    Second = worksheet2.Cells[row, 7].Text,
                                    Third = worksheet2.Cells[row, 8].Text,
                                    Fourth = worksheet2.Cells[row, 9].Text,
                                    Fifth = worksheet2.Cells[row, 10].Text,
                                    Sixth = worksheet2.Cells[row, 11].Text,
                                    Seventh = worksheet2.Cells[row, 12].Text,
                                    Eighth = worksheet2.Cells[row, 13].Text,
                                    Ninth = worksheet2.Cells[row, 14].Text,
                                    FirstSecondary = worksheet2.Cells[row, 15].Text,
                                    SecondSecondary = worksheet2.Cells[row, 16].Text,
                                    SecondaryThird = worksheet2.Cells[row, 17].Text,
                                    InstituteEntity = worksheet2.Cells[row, 18].Text,
                                    InstituteSpecialty = worksheet2.Cells[row, 19].Text,
                                    FirstInstitute = worksheet2.Cells[row, 20].Text,
                                    SecondInstitute = worksheet2.Cells[row, 21].Text,
                                    InstituteThird = worksheet2.Cells[row, 22].Text,
                                    UniversityEntity = worksheet2.Cells[row, 23].Text,
                                    UniversitySpecialty = worksheet2.Cells[row, 24].Text,
                                    UniversityYear1 = worksheet2.Cells[row, 25].Text,
                                    UniversityYear2 = worksheet2.Cells[row, 26].Text,
                                    UniversityYear3 = worksheet2.Cells[row, 27].Text,
                                    UniversityYear4 = worksheet2.Cells[row, 28].Text,
                                    UniversityYear5 = worksheet2.Cells[row, 29].Text,
                                    Note = worksheet2.Cells[row, 30].Text,
                                    ContinueEducationGroupId = id,


                                    Student = students.Where(a => ArabicHelper.NormalizeArabic(a.Name) == normalizedInput).First()

                                };

                                continueEducations.Add(continueEducation);
                            }
                        }

                        // AddRangeAsync also adds each referenced Student, so one SaveChangesAsync
                        // inserts students and records together; a failure before this point
                        // leaves the database unchanged.
                        await _context.ContinueEducation.AddRangeAsync(continueEducations);
                        await _context.SaveChangesAsync();
                    }

                }
                TempData["Success"] = "تم استيراد البيانات بنجاح.";
                return RedirectToAction("Index", "ContinueEducation", new { id = id });
            }
            catch (Exception)
            {
                // Any exception, from a malformed file to a name without a match, gets one message
                // and a redirect to the group list; the exception itself is discarded.
                TempData["Error"] = "تعذر استيراد البيانات. تحقق من الملف ومن أن كل اسم في الورقة الثانية موجود في ورقة الطلبة.";
                return RedirectToAction("Index");
            }
        }

        // POST: ContinueEducationGroups/Create
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(ContinueEducationGroup continueEducationGroup)
        {

            _context.Add(continueEducationGroup);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));


        }

        // POST: ContinueEducationGroups/Edit/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, ContinueEducationGroup continueEducationGroup)
        {
            // The route id must match the posted Id, otherwise the request gets 404 and nothing is
            // written.
            if (id != continueEducationGroup.Id)
            {
                return NotFound();
            }

            try
            {
                // Update marks every column of the posted group as modified, so all its posted
                // values overwrite the stored row.
                _context.Update(continueEducationGroup);
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // After a concurrency error the row is looked up again: if it no longer exists the
                // request gets 404, otherwise the exception is rethrown.
                if (!ContinueEducationGroupExists(continueEducationGroup.Id))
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


        // POST: ContinueEducationGroups/Delete/5
        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Delete(int id)
        {
            // FindAsync returns null for an unknown id; then nothing is removed, the save has
            // nothing to write, and the user is still redirected to the list.
            var continueEducationGroup = await _context.ContinueEducationGroup.FindAsync(id);
            if (continueEducationGroup != null)
            {
                _context.ContinueEducationGroup.Remove(continueEducationGroup);
            }

            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        private bool ContinueEducationGroupExists(int id)
        {
            return _context.ContinueEducationGroup.Any(e => e.Id == id);
        }
    }
}

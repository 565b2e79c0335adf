/*
 * Manages project groups and imports a group's students and projects from a two-sheet Excel
 * workbook. ExportExel buffers the upload in memory and builds Student objects from the first
 * sheet. It then builds Project objects from the second sheet and links each one to a student by
 * comparing names after ArabicHelper.NormalizeArabic. Only the projects are added to the context,
 * and the students they reference are inserted with them in one SaveChangesAsync. If any step
 * throws, nothing is written and the user sees an error message. Create, Edit and Delete handle
 * the group rows themselves.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using OfficeOpenXml;
using misatix.Data;
using misatix.Entities;
using misatix.Helpers;

namespace misatix.Controllers
{
    public class ProjectGroupsController : Controller
    {
        private readonly MisatixDbContext _context;

        public ProjectGroupsController(MisatixDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index()
        {
            return View(await _context.ProjectGroup.ToListAsync());
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> ExportExel(int id, IFormFile? fileExel)
        {
            // Checked first, so an unknown group returns 404 before the file is read at all.
            var exists = await _context.ProjectGroup.AnyAsync(a => a.Id == id);
            if (!exists)
            {
                return NotFound();
            }

            // A missing or zero-length upload is reported through TempData, and the user is sent
            // back to the group list instead of an error page.
            if (fileExel == null || fileExel.Length == 0)
            {
                TempData["Error"] = "الرجاء اختيار ملف Excel.";
                return RedirectToAction("Index");
            }

            try
            {
                // The whole upload is copied into memory before EPPlus opens it. The using
                // declaration disposes the stream when the try block ends.
                using var stream = new MemoryStream();
                await fileExel.CopyToAsync(stream);

                // EPPlus will not open a package until LicenseContext is set. The setting is
                // static, so this assignment applies to the whole process, not just this request.
                ExcelPackage.LicenseContext = OfficeOpenXml.LicenseContext.Commercial;

                using (ExcelPackage package = new ExcelPackage(stream))
                {
                    // =========================
                    // ورقة الطلبة
                    // =========================
                    var worksheetStudent = package.Workbook.Worksheets[0];
                    // Dimension is the sheet's used range. On an empty sheet it is null, so this
                    // line throws, and the catch below turns that into the error message.
                    int rowCount = worksheetStudent.Dimension.Rows;

                    List<Student> studentList = new List<Student>();

                    // Student data starts at row 3, with the name in column B. A row with an empty
                    // name is skipped rather than ending the loop. For example, a used range of
                    // rows 1 to 12 is read from row 3 to row 12.
                    for (int row = 3; row <= rowCount; row++)
                    {
                        string misatix = worksheetStudent.Cells[row, 2].Text;

                        if (!string.IsNullOrEmpty(misatix))
                        {
                            // DateOfRegistration is the server's local time at import and is not
                            // read from the sheet.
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
                    // ورقة المشاريع
                    // =========================
                    var worksheetProject = package.Workbook.Worksheets[1];
                    int rowCount1 = worksheetProject.Dimension.Rows;

                    List<Project> projectList = new List<Project>();

                    // Project rows start at row 4, one row later than on the student sheet. Column
                    // B holds the student's name and columns C to H hold the project fields.
                    for (int row = 4; row <= rowCount1; row++)
                    {
                        string studentName = worksheetProject.Cells[row, 2].Text; // اسم الطالب
                        if (!string.IsNullOrEmpty(studentName))
                        {
                            // The sheet name is normalized once per row. Each candidate student
                            // name is normalized again inside the match, so both sides are
                            // compared in the same form.
                            string normalizedInput = ArabicHelper.NormalizeArabic(studentName);

                            // First returns the earliest student, in sheet order, whose normalized
                            // name matches, so duplicate names all map to that one student. If no
                            // name matches, it throws InvalidOperationException, and the catch
                            // reports the message about names on the second sheet. Two project
                            // rows that name the same student share one Student object, and so
                            // produce one inserted student row.
                            Project project = new Project
                            {
                               
                                Name = worksheetProject.Cells[row, 3].Text,
                                ContractSigningDate = DateHelper.TryParseDate(worksheetProject.Cells[row, 4].Text),
                                Required = worksheetProject.Cells[row, 5].Text,
                                SponsorName = worksheetProject.Cells[row, 6].Text,
                                LoanAmount = ExcelHelper.ParseIntOrZero(worksheetProject.Cells[row, 7].Text),
                                
                                Note =worksheetProject.Cells[row, 8].Text,
                                ProjectGroupId = id,
                                Student = studentList.Where(a => ArabicHelper.NormalizeArabic(a.Name) == normalizedInput).First()

                            };
                            projectList.Add(project);
                        }

                    }
                    // Students reach the database only through a project's Student navigation. A
                    // student with no project row on the second sheet is therefore never saved.
                    await _context.Project.AddRangeAsync(projectList);
                    await _context.SaveChangesAsync();
                }

                // On success, the user goes to the Project list for this group, where the imported
                // rows appear.
                TempData["Success"] = "تم استيراد البيانات بنجاح.";
                return RedirectToAction("Index", "Project", new { id = id });
            }

            catch (Exception)
            {
                // Any failure in reading, matching or saving ends up here. SaveChangesAsync is the
                // last step and runs only once, so a failure before it leaves the database
                // untouched.
                TempData["Error"] = "تعذر استيراد البيانات. تحقق من الملف ومن أن كل اسم في الورقة الثانية موجود في ورقة الطلبة.";
                return RedirectToAction("Index");
            }
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(ProjectGroup projectGroup)
        {
            // The posted group is inserted as bound, and the user returns to the list.
            _context.Add(projectGroup);
            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int id, ProjectGroup projectGroup)
        {
            // The route id must equal the posted Id. Otherwise the action returns 404 and nothing
            // is saved.
            if (id != projectGroup.Id)
            {
                return NotFound();
            }

            try
            {
                // Update attaches the posted object and marks every column as modified, so all
                // stored values are replaced by the posted ones.
                _context.Update(projectGroup);
                await _context.SaveChangesAsync();
            }
            catch (DbUpdateConcurrencyException)
            {
                // A concurrency error means the row changed or disappeared since it was read. If
                // the row is gone, the result is 404; otherwise the exception is rethrown.
                if (!ProjectGroupExists(projectGroup.Id))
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
            // FindAsync returns null for an unknown id. In that case nothing is removed,
            // SaveChangesAsync has nothing to write, and the redirect still happens.
            var projectGroup = await _context.ProjectGroup.FindAsync(id);
            if (projectGroup != null)
            {
                _context.ProjectGroup.Remove(projectGroup);
            }

            await _context.SaveChangesAsync();
            return RedirectToAction(nameof(Index));
        }

        /// <summary>
        /// Synchronous existence check, used only by Edit's concurrency handler.
        /// </summary>
        private bool ProjectGroupExists(int id)
        {
            return _context.ProjectGroup.Any(e => e.Id == id);
        }
    }
}

/*
 * Lists Good Workmanship courses and diplomas, handles create, edit and delete, and imports grades
 * from an uploaded Excel workbook. ExportExel reads the first worksheet as a student roster, then
 * reads the second worksheet in one of two layouts, depending on whether the target record is a
 * Course or a Diploma. For a Course, it writes one grade row per student. For a Diploma, it saves
 * the students first, then builds a child Course for each column block of grades. All database
 * work goes through the single injected MisatixDbContext, and every action finishes by redirecting
 * back to the list.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using misatix.Data;
using misatix.Entities;
using misatix.Enums;
using misatix.Helpers;
using OfficeOpenXml;

namespace misatix.Controllers;

public class GoodWorkmanshipCoursesController : Controller
{
    private readonly MisatixDbContext _context;
    public GoodWorkmanshipCoursesController(MisatixDbContext context)
    {
        _context = context;
    }

    public async Task<IActionResult> Index()
    {
        // Lists diplomas and top-level courses only, because courses created by a diploma import
        // carry the diploma's id in GoodWorkmanshipCourseId and are hidden here.
        var q = _context.GoodWorkmanshipCourse.Where(
            a => a.Type == TypeGoodWorkmanship.Diploma ||
            (a.GoodWorkmanshipCourseId == null && a.Type == TypeGoodWorkmanship.Course)
        );
        var result = await q.ToListAsync();
        return View(result);
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> ExportExel(int id, IFormFile? fileExel)
    {
        // Returning 404 before the file is read also guarantees that the FirstAsync in the next
        // query finds a row.
        if (!await _context.GoodWorkmanshipCourse.AnyAsync(a => a.Id == id))
            return NotFound();

        // Only Type and Date are needed: Type picks the import layout and Date is copied onto each
        // child course.
        var courseEntity = await _context.GoodWorkmanshipCourse.Where(a => a.Id == id).Select(a => new { a.Type, a.Date }).FirstAsync();

        // A missing or zero-length upload skips the import and falls through to the "choose a
        // file" error at the end.
        if (fileExel is not null && fileExel.Length > 0)
        {
            try
            {
                using var stream = new MemoryStream();
                await fileExel.CopyToAsync(stream);
                // EPPlus requires LicenseContext to be set before an ExcelPackage is created, so
                // it is set on every call.
                ExcelPackage.LicenseContext = LicenseContext.Commercial;

                using var package = new ExcelPackage(stream);

                // Roster sheet: data starts at row 3, the name is in column 2, and the other
                // fields come from columns 3 to 13.
                ExcelWorksheet worksheetStudent = package.Workbook.Worksheets[0];
                int rowCountStudent = worksheetStudent.Dimension.Rows;

                var students = new List<Student>();
                for (int row = 3; row <= rowCountStudent; row++)
                {
                    var studentName = worksheetStudent.Cells[row, 2].Text;
                    // Rows with a blank name are skipped rather than ending the loop, so gaps
                    // inside the roster are allowed.
                    if (!string.IsNullOrEmpty(studentName))
                    {
                        // Every imported student gets the current time as DateOfRegistration, and
                        // the birth date text goes through DateHelper.TryParseDate.
                        var student = new Student()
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
                            DateOfRegistration = DateTime.Now,
                        };

                        students.Add(student);
                    }
                }

                if (courseEntity.Type == TypeGoodWorkmanship.Course)
                {
                    // Course layout: one grade table with data from row 4, where column 2 is the
                    // student name and columns 3 to 7 hold attendees, duties, exam, result and
                    // absence.
                    ExcelWorksheet worksheet = package.Workbook.Worksheets[1];
                    int rowCount = worksheet.Dimension.Rows;

                    var goodWorkmanshipList = new List<GoodWorkmanship>();
                    for (int row = 4; row <= rowCount; row++)
                    {
                        var name = worksheet.Cells[row, 2].Text;

                        if (!string.IsNullOrEmpty(name))
                        {
                            // The student is matched by ArabicHelper.NormalizeArabic on both
                            // names. If two roster names normalize the same, the first one wins.
                            // If no name matches, First throws and the outer catch shows the
                            // check-your-names error.
                            var goodWorkmanship = new GoodWorkmanship()
                            {
                                Attendees = ExcelHelper.ParseIntOrZero(worksheet.Cells[row, 3].Text),
                                Duties = ExcelHelper.ParseIntOrZero(worksheet.Cells[row, 4].Text),
                                Exam = ExcelHelper.ParseIntOrZero(worksheet.Cells[row, 5].Text),
                                Result = ExcelHelper.ParseIntOrZero(worksheet.Cells[row, 6].Text),
                                Absence = worksheet.Cells[row, 7].Text,
                                GoodWorkmanshipCourseId = id,
                                Student = students.Where(a => ArabicHelper.NormalizeArabic(a.Name) == ArabicHelper.NormalizeArabic(name)).First()
                            };

                            goodWorkmanshipList.Add(goodWorkmanship);
                        }
                    }

                    // The roster students are new objects reached through each grade's Student
                    // navigation, so EF Core adds them along with the grades in this one save.
                    await _context.GoodWorkmanship.AddRangeAsync(goodWorkmanshipList);
                    await _context.SaveChangesAsync();
                }
                else
                {
                    // Diploma layout: the students are saved first so that the database Ids looked
                    // up for each grade row below exist.
                    await _context.Students.AddRangeAsync(students);
                    await _context.SaveChangesAsync();
                    // كورسات
                    try
                    {
                        var worksheet = package.Workbook.Worksheets[1];
                        int rowCount = worksheet.Dimension.Rows;
                        // Each course block is five columns wide and starts at column 3. For
                        // example, a sheet 14 columns wide gives colCount 10, so col is 0 and then
                        // 5, reading blocks at columns 3–7 and 8–12.
                        int colCount = worksheet.Dimension.Columns - 4;

                        var goodWorkmanshipList = new List<GoodWorkmanship>();
                        var goodWorkmanshipCourseList = new List<GoodWorkmanshipCourse>();

                        for (int col = 0; col < colCount; col += 5)
                        {
                            // The course name sits in row 2 at the first column of its block, and
                            // a block with no name is skipped.
                            var courseName = worksheet.Cells[2, col + 3].Text;
                            if (string.IsNullOrEmpty(courseName))
                                continue;

                            // A fresh list per block gives each child course its own grade rows
                            // instead of sharing one collection.
                            goodWorkmanshipList = new();
                            for (int row = 4; row <= rowCount; row++)
                            {
                                var name = worksheet.Cells[row, 2].Text;
                                if (string.IsNullOrEmpty(name))
                                    continue;
                                var normalizedInput = ArabicHelper.NormalizeArabic(name);
                                var student = students.First(b => ArabicHelper.NormalizeArabic(b.Name) == normalizedInput);

                                // The saved Id is found by matching name, phone and WhatsApp
                                // together. FirstAsync throws if no row matches.
                                var studentId = await _context.Students.Where(a => a.Name == student.Name && a.Phone == student.Phone && a.Whatsapp == student.Whatsapp)
                                    .Select(a => a.Id).FirstAsync();

                                var goodWorkmanship = new GoodWorkmanship()
                                {
                                    Attendees = ExcelHelper.ParseIntOrZero(worksheet.Cells[row, col + 3].Text),
                                    Duties = ExcelHelper.ParseIntOrZero(worksheet.Cells[row, col + 4].Text),
                                    Exam = ExcelHelper.ParseIntOrZero(worksheet.Cells[row, col + 5].Text),
                                    Result = ExcelHelper.ParseIntOrZero(worksheet.Cells[row, col + 6].Text),
                                    Absence = worksheet.Cells[row, col + 7].Text,
                                    StudentId = studentId
                                };

                                goodWorkmanshipList.Add(goodWorkmanship);
                            }

                            // Each block becomes a child Course that points at the diploma through
                            // GoodWorkmanshipCourseId and copies its Date. Its grades are inserted
                            // through the GoodWorkmanship navigation.
                            goodWorkmanshipCourseList.Add(new GoodWorkmanshipCourse()
                            {
                                Name = courseName,
                                GoodWorkmanshipCourseId = id,
                                Date = courseEntity.Date,
                                GoodWorkmanship = goodWorkmanshipList,
                                Type = TypeGoodWorkmanship.Course
                            });
                        }

                        await _context.GoodWorkmanshipCourse.AddRangeAsync(goodWorkmanshipCourseList);
                        await _context.SaveChangesAsync();
                    }
                    catch (Exception)
                    {
                        // If building the courses fails, the students saved earlier are deleted
                        // again, and the exception is rethrown so the outer catch reports the
                        // error.
                        _context.Students.RemoveRange(students);
                        _context.SaveChanges();
                        throw;
                    }
                }

                TempData["Success"] = "تم استيراد البيانات بنجاح.";

                // After a successful import, the user goes to the GoodWorkmanship controller's
                // Index, passing the course id.
                return RedirectToAction(nameof(Index), "GoodWorkmanship", new { id });
            }
            catch (Exception)
            {
                // Any failure ends here, including a missing second sheet, an empty sheet, an
                // unmatched name or a database error, and the user is sent back to the course
                // list.
                TempData["Error"] = "تعذر استيراد البيانات. تحقق من الملف ومن أن كل اسم في الورقة الثانية موجود في ورقة الطلبة.";
                return RedirectToAction(nameof(Index));
            }
        }
        TempData["Error"] = "الرجاء اختيار ملف Excel.";
        return RedirectToAction(nameof(Index));
    }



    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Create(GoodWorkmanshipCourse goodWorkmanshipCourse)
    {
        // The model-bound entity is saved as posted.
        _context.Add(goodWorkmanshipCourse);
        await _context.SaveChangesAsync();
        return RedirectToAction(nameof(Index));
    }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(int id, GoodWorkmanshipCourse goodWorkmanshipCourse)
    {
        // The route id must equal the posted entity's Id; otherwise the request returns 404
        // without touching the database.
        if (id != goodWorkmanshipCourse.Id)
        {
            return NotFound();
        }

        try
        {
            _context.Update(goodWorkmanshipCourse);
            await _context.SaveChangesAsync();
        }
        catch (DbUpdateConcurrencyException)
        {
            // After a concurrency conflict, a row that no longer exists gives 404, while any other
            // conflict is rethrown.
            if (!GoodWorkmanshipCourseExists(goodWorkmanshipCourse.Id))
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
        // An unknown id is not an error: nothing is removed, the save is a no-op and the user is
        // still redirected.
        var goodWorkmanshipCourse = await _context.GoodWorkmanshipCourse.FindAsync(id);
        if (goodWorkmanshipCourse != null)
        {
            _context.GoodWorkmanshipCourse.Remove(goodWorkmanshipCourse);
        }

        await _context.SaveChangesAsync();
        return RedirectToAction(nameof(Index));
    }

    /// <summary>
    /// A synchronous existence check used only by Edit's concurrency handler.
    /// </summary>
    private bool GoodWorkmanshipCourseExists(int id)
    {
        return _context.GoodWorkmanshipCourse.Any(e => e.Id == id);
    }
}

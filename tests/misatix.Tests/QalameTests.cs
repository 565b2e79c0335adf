/*
 * Tests Qalame mark import, the rejection of unmatched names, and member create and edit through
 * the Qalame pages. It checks the results both in rendered HTML and in the stored rows for a
 * per-test course.
 */
using Microsoft.EntityFrameworkCore;
using misatix.Entities;

namespace misatix.Tests;

public class QalameTests : IClassFixture<App>
{
    private readonly App app;

    public QalameTests(App app) => this.app = app;

    private int Course() => app.Add(new QalameCourse { Name = "قلمي", Date = new DateTime(2024, 3, 1) }).Id;

    [Fact]
    public async Task ImportAddsStudentsAndMarks()
    {
        var client = await app.SignedIn();
        var id = Course();
        var workbook = Site.Workbook(
            new[] { Site.Student("أحمد علي", "777"), Site.Student("فاطمة سعيد", "733") },
            new[]
            {
                new[] { "احمد علي", "8", "", "9", "15", "18", "25", "90", "80", "", "" },
                new[] { "فاطمه سعيد", "10", "9", "10", "20", "20", "30", "100", "95", "99", "1" }
            });
        var (path, html) = await client.Import("/QalameCourses", $"/QalameCourses/ExportExel/{id}", workbook);

        Assert.Equal($"/Qalame/Index/{id}", path);
        Assert.Contains("تم استيراد البيانات بنجاح.", html);
        Assert.Contains("<td>أحمد علي</td>", html);
        Assert.Contains("<td>فاطمة سعيد</td>", html);
        Assert.Contains("<td>99</td>", html);

        // A blank mark stays empty, while a blank final result or absence becomes 0.
        var ahmad = app.Db(db => db.Qalame.Include(a => a.Student).Single(a => a.Student.Name == "أحمد علي"));
        // Duties comes straight from the second cell of the first row.
        Assert.Equal(8, ahmad.Duties);
        Assert.Null(ahmad.Participate);
        Assert.Equal(0, ahmad.FinalResult);
        Assert.Equal(0, ahmad.TotalAbsence);
    }

    [Fact]
    public async Task ImportWithUnknownNameAddsNothingAndSaysSo()
    {
        var client = await app.SignedIn();
        var id = Course();
        // The second row names a student missing from the workbook's student list.
        var workbook = Site.Workbook(new[] { Site.Student("أحمد علي", "777") }, new[] { new[] { "احمد علي", "8" }, new[] { "سالم", "9" } });
        var (path, html) = await client.Import("/QalameCourses", $"/QalameCourses/ExportExel/{id}", workbook);
        Assert.Equal("/QalameCourses", path);
        Assert.Contains("تعذر استيراد البيانات", html);
        // The matched first row is not kept either, so the course has zero members.
        Assert.Equal(0, app.Db(db => db.Qalame.Count(a => a.QalameCourseId == id)));
    }

    [Fact]
    public async Task AddAndEditMember()
    {
        var client = await app.SignedIn();
        var id = Course();
        var page = $"/Qalame/Index/{id}";
        // Create takes student fields under student. and the course id and marks under qalame.
        await client.Submit(page, "/Qalame/Create", ("student.Name", "سالم"), ("student.Phone", "700"), ("student.Governorate", "تعز"),
            ("qalame.QalameCourseId", id.ToString()), ("qalame.Duties", "7"));
        Assert.Contains("<td>سالم</td>", await client.Page(page));

        var member = app.Db(db => db.Qalame.Single(a => a.QalameCourseId == id));
        // Edit needs StudentId and QalameId and takes the new values under studentDTO. and
        // qalameDTO.
        await client.Submit(page, "/Qalame/Edit", ("StudentId", member.StudentId.ToString()), ("QalameId", member.Id.ToString()),
            ("studentDTO.Name", "سالم"), ("studentDTO.Phone", "701"), ("qalameDTO.Duties", "9"));
        var html = await client.Page(page);
        // The new phone 701 and Duties 9 both appear on the course page.
        Assert.Contains("<td>701</td>", html);
        Assert.Contains("<td>9</td>", html);
    }

    [Fact]
    public async Task ImportWithoutFileAddsNothing()
    {
        var client = await app.SignedIn();
        var id = Course();
        // With no file posted, the import returns to the list and adds nothing.
        var (path, _) = await client.Import("/QalameCourses", $"/QalameCourses/ExportExel/{id}", null);
        Assert.Equal("/QalameCourses", path);
        Assert.Equal(0, app.Db(db => db.Qalame.Count(a => a.QalameCourseId == id)));
    }
}

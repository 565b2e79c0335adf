/*
 * Exercises the home page's student picker, its per-programme record view and summary rows, and
 * the Excel export. The Student helper seeds a student who holds a Qalame course and a project, so
 * two programmes show as held and three as not held.
 */
using System.Text.RegularExpressions;
using misatix.Entities;
using misatix.Enums;
using OfficeOpenXml;

namespace misatix.Tests;

public class HomeTests : IClassFixture<App>
{
    private readonly App app;

    public HomeTests(App app) => this.app = app;

    /// <summary>A student holding a Qalame course and a project.</summary>
    private int Student(string name)
    {
        var student = new Student { Name = name, Phone = "790" };
        // Add receives the student together with the linked records, and the returned entity's Id
        // serves as the student id.
        return app.Add(student,
            new Qalame { Student = student, Duties = 8, FinalResult = 77, QalameCourse = new QalameCourse { Name = "قلمي الأولى", Date = new DateTime(2024, 2, 1), City = "صنعاء" } },
            new Project { Student = student, Name = "مخبز", Required = "فرن", SponsorName = "الداعم", Note = "متابعة", ProjectGroup = new ProjectGroup { Name = "قروض", Date = new DateTime(2024, 5, 1) } }).Id;
    }

    [Fact]
    public async Task PickerListsStudentOncePerProgramme()
    {
        var client = await app.SignedIn();
        var id = Student("رامي");
        // Captures data-program from every picker option whose value is this student's id. The
        // assertion expects exactly one option per held programme, with Qalame before Project.
        var options = Regex.Matches(await client.Page("/"), $"<option value=\"{id}\" data-program=\"(\\w+)\">").Select(m => m.Groups[1].Value);
        Assert.Equal(new[] { "Qalame", "Project" }, options);
    }

    [Fact]
    public async Task ChoosingQalameShowsItsRecordAndFiveRows()
    {
        var client = await app.SignedIn();
        var id = Student("سمير");
        var html = await client.Page($"/?id={id}&program=Qalame");

        Assert.Contains("name=\"Duties\" value=\"8\"", html);
        Assert.Contains("name=\"FinalResult\" value=\"77\"", html);
        Assert.Contains("name=\"Name\" value=\"سمير\"", html);
        // Captures each summary row's programme and its row class. All five programmes appear in a
        // fixed order, and only the held ones are marked approved.
        var rows = Regex.Matches(html, "<tr class=\"(\\w+)-row\">\\s*<td>\\d+</td>\\s*<td>سمير</td>\\s*<td>(\\w+)</td>").Select(m => (m.Groups[2].Value, m.Groups[1].Value));
        Assert.Equal(new[] { ("Qalame", "approved"), ("Project", "approved"), ("ContinueEducation", "denied"), ("GoodWorkmanship_Course", "denied"), ("GoodWorkmanship_Diploma", "denied") }, rows);
        Assert.Contains("<td>قلمي الأولى</td>", html);
        Assert.Contains("<td>متابعة</td>", html);
    }

    [Fact]
    public async Task ChoosingCourseShowsTheStandaloneCourseNotTheDiploma()
    {
        var client = await app.SignedIn();
        var student = new Student { Name = "وفاء", Phone = "791" };
        var diploma = new GoodWorkmanshipCourse { Name = "دبلوم", Date = new DateTime(2024, 1, 1), Type = TypeGoodWorkmanship.Diploma };
        // The student's first record is in a sub-course of a diploma (Duties 11). The standalone
        // course below has Duties 22, and choosing GoodWorkmanship_Course must show 22.
        var id = app.Add(student, new GoodWorkmanship { Student = student, Duties = 11, GoodWorkmanshipCourse = new GoodWorkmanshipCourse { Name = "تطريز", Date = diploma.Date, Course = diploma } }).Id;
        app.Add(new GoodWorkmanship { StudentId = id, Duties = 22, GoodWorkmanshipCourse = new GoodWorkmanshipCourse { Name = "كهرباء", Date = new DateTime(2024, 2, 1) } });
        Assert.Contains("name=\"Duties\" value=\"22\"", await client.Page($"/?id={id}&program=GoodWorkmanship_Course"));
    }

    [Fact]
    public async Task ExportHoldsTheTableRows()
    {
        var client = await app.SignedIn();
        var id = Student("هشام");
        // The record view embeds the export URL for the same student and programme.
        Assert.Contains($"'/Home/ExportExcel/{id}?program=Qalame'", await client.Page($"/?id={id}&program=Qalame"));

        var response = await client.GetAsync($"/Home/ExportExcel/{id}?program=Qalame");
        Assert.Equal("StudentsReport.xlsx", response.Content.Headers.ContentDisposition!.FileName);
        using var package = new ExcelPackage(await response.Content.ReadAsStreamAsync());
        var sheet = package.Workbook.Worksheets[0];
        // Six rows are one header row plus one row per programme. Columns 2 to 7 of row 2 carry
        // the student, the programme, the held flag and the course details.
        Assert.Equal(6, sheet.Dimension.Rows);
        Assert.Equal(new[] { "هشام", "Qalame", "نعم", "قلمي الأولى", "2024-02-01", "صنعاء" }, Enumerable.Range(2, 6).Select(c => sheet.Cells[2, c].Text));
        Assert.Equal(new[] { "Project", "نعم", "قروض" }, Enumerable.Range(3, 3).Select(c => sheet.Cells[3, c].Text));
        // Row 4 is the first programme the student does not hold, so its held cell has the
        // negative value.
        Assert.Equal("لا", sheet.Cells[4, 4].Text);
    }

    [Fact]
    public async Task EmptyChoiceShowsThePlainPage()
    {
        var client = await app.SignedIn();
        Student("منى");
        // Empty id and program values show the picker with no summary rows.
        var html = await client.Page("/?id=&program=");
        Assert.Contains("id=\"student-select\"", html);
        Assert.DoesNotContain("-row\">", html);
    }
}

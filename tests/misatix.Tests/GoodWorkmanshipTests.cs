/*
 * Checks good-workmanship imports for both course types. A plain course stores marks under itself.
 * A diploma import creates one sub-course per named header cell, and those sub-courses are removed
 * along with the diploma. A failed diploma import also removes the students and sub-courses it
 * created.
 */
using misatix.Entities;
using misatix.Enums;

namespace misatix.Tests;

public class GoodWorkmanshipTests : IClassFixture<App>
{
    private readonly App app;

    public GoodWorkmanshipTests(App app) => this.app = app;

    /// <summary>
    /// Creates a course of the given type with a fresh id, so tests that share the App do not
    /// collide.
    /// </summary>
    private int Course(string name, TypeGoodWorkmanship type) => app.Add(new GoodWorkmanshipCourse { Name = name, Date = new DateTime(2024, 3, 1), Type = type }).Id;

    /// <summary>
    /// Builds a two-student diploma workbook in which each student row has two blocks of five
    /// marks. The third array names the blocks: خياطة at position 1 and تطريز at position 6. The
    /// blank-named third row holds the column sums of the two rows above, for example 10+9=19 and
    /// 68+69=137. Passing an unknown secondName makes the import fail.
    /// </summary>
    private static byte[] Diploma(string secondName) => Site.Workbook(
        new[] { Site.Student("سعاد", "741"), Site.Student("نوال", "742") },
        new[]
        {
            new[] { "سعاد", "10", "30", "60", "100", "0", "8", "20", "40", "68", "3" },
            new[] { secondName, "9", "25", "50", "84", "1", "7", "21", "41", "69", "2" },
            new[] { "", "19", "55", "110", "184", "1", "15", "41", "81", "137", "5" }
        },
        new[] { "", "خياطة", "", "", "", "", "تطريز" });

    [Fact]
    public async Task ImportCourseKeepsItsOwnMarks()
    {
        var client = await app.SignedIn();
        var id = Course("دورة الكهرباء", TypeGoodWorkmanship.Course);
        var workbook = Site.Workbook(
            new[] { Site.Student("ياسر", "751"), Site.Student("أسامة", "752") },
            new[] { new[] { "ياسر", "9", "25", "50", "84", "2" }, new[] { "اسامه", "8", "20", "45", "73", "" } });
        var (path, html) = await client.Import("/GoodWorkmanshipCourses", $"/GoodWorkmanshipCourses/ExportExel/{id}", workbook);

        Assert.Equal($"/GoodWorkmanship/Index/{id}", path);
        Assert.Contains("تم استيراد البيانات بنجاح.", html);
        Assert.Contains("<td>ياسر</td>", html);
        Assert.Contains("<td>73</td>", html);
        Assert.Contains("<td>أسامة</td>", html);
        // The home picker labels the student with the course type and the course name.
        Assert.Contains("data-program=\"GoodWorkmanship_Course\">ياسر -GoodWorkmanship_Course- دورة الكهرباء", await client.Page("/"));

        // A course later made a diploma still shows its own marks.
        await client.Submit("/GoodWorkmanshipCourses", $"/GoodWorkmanshipCourses/Edit/{id}", ("Id", id.ToString()), ("Name", "دورة الكهرباء"), ("Date", "2024-03-01"), ("Type", "1"));
        Assert.Contains("<td>ياسر</td>", await client.Page($"/GoodWorkmanship/Index/{id}"));
    }

    [Fact]
    public async Task ImportDiplomaBuildsSubCourses()
    {
        var client = await app.SignedIn();
        var id = Course("دبلوم الخياطة", TypeGoodWorkmanship.Diploma);
        var (path, html) = await client.Import("/GoodWorkmanshipCourses", $"/GoodWorkmanshipCourses/ExportExel/{id}", Diploma("نوال"));

        Assert.Equal($"/GoodWorkmanship/Index/{id}", path);
        Assert.Contains("تم استيراد البيانات بنجاح.", html);
        Assert.Contains("<td>تطريز</td>", html);
        Assert.Contains("<td>نوال</td>", html);
        Assert.Contains("<td>69</td>", html);
        Assert.Contains("data-program=\"GoodWorkmanship_Diploma\">نوال -GoodWorkmanship_Diploma- دبلوم الخياطة", await client.Page("/"));

        // The list shows the diploma, not its sub-courses.
        var list = await client.Page("/GoodWorkmanshipCourses");
        Assert.Contains("<td>دبلوم الخياطة</td>", list);
        Assert.DoesNotContain("<td>تطريز</td>", list);
    }

    [Fact]
    public async Task DeletingDiplomaRemovesItsSubCoursesAndMarks()
    {
        var client = await app.SignedIn();
        var id = Course("دبلوم التطريز", TypeGoodWorkmanship.Diploma);
        await client.Import("/GoodWorkmanshipCourses", $"/GoodWorkmanshipCourses/ExportExel/{id}", Diploma("نوال"));
        // Sub-courses point back to the diploma through GoodWorkmanshipCourseId. The two named
        // header cells give exactly two of them.
        var subCourses = app.Db(db => db.GoodWorkmanshipCourse.Where(a => a.GoodWorkmanshipCourseId == id).Select(a => a.Id).ToList());
        Assert.Equal(2, subCourses.Count);

        await client.Submit("/GoodWorkmanshipCourses", $"/GoodWorkmanshipCourses/Delete/{id}");
        // Deleting the diploma removes the diploma, its sub-courses, and the mark rows under those
        // sub-courses.
        Assert.False(app.Db(db => db.GoodWorkmanshipCourse.Any(a => a.Id == id || a.GoodWorkmanshipCourseId == id)));
        Assert.False(app.Db(db => db.GoodWorkmanship.Any(a => subCourses.Contains(a.GoodWorkmanshipCourseId))));
    }

    [Fact]
    public async Task FailedDiplomaImportRemovesItsStudents()
    {
        var client = await app.SignedIn();
        var id = Course("دبلوم الحلويات", TypeGoodWorkmanship.Diploma);
        // The student count taken before the import shows that a failed import leaves no new
        // students behind.
        var students = app.Db(db => db.Students.Count());
        var (path, html) = await client.Import("/GoodWorkmanshipCourses", $"/GoodWorkmanshipCourses/ExportExel/{id}", Diploma("غير موجود"));
        Assert.Equal("/GoodWorkmanshipCourses", path);
        Assert.Contains("تعذر استيراد البيانات", html);
        Assert.DoesNotContain("تم استيراد البيانات بنجاح.", html);
        Assert.Equal(students, app.Db(db => db.Students.Count()));
        // The failed import also leaves no sub-course under the diploma.
        Assert.False(app.Db(db => db.GoodWorkmanshipCourse.Any(a => a.GoodWorkmanshipCourseId == id)));
    }

    [Fact]
    public async Task ImportWithoutFileAddsNothing()
    {
        var client = await app.SignedIn();
        var id = Course("دورة النجارة", TypeGoodWorkmanship.Course);
        // With no file posted, the import returns to the list and writes no marks.
        var (path, _) = await client.Import("/GoodWorkmanshipCourses", $"/GoodWorkmanshipCourses/ExportExel/{id}", null);
        Assert.Equal("/GoodWorkmanshipCourses", path);
        Assert.False(app.Db(db => db.GoodWorkmanship.Any(a => a.GoodWorkmanshipCourseId == id)));
    }
}

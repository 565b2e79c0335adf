/*
 * Drives the continue-education pages over HTTP and checks the database afterwards. It covers
 * spreadsheet import success and rejection, adding and editing a member by form, a missing file,
 * and an unknown group. Each test creates its own group and filters every query by that group's
 * id, because one App instance is shared by all tests in the class.
 */
using System.Net;
using misatix.Entities;

namespace misatix.Tests;

public class ContinueEducationTests : IClassFixture<App>
{
    private readonly App app;

    public ContinueEducationTests(App app) => this.app = app;

    /// <summary>
    /// Creates a fresh group and returns its id, so rows left by other tests never match.
    /// </summary>
    private int Group() => app.Add(new ContinueEducationGroup { Name = "محو أمية", Date = new DateTime(2024, 3, 1) }).Id;

    [Fact]
    public async Task ImportAddsMembersAndLevels()
    {
        var client = await app.SignedIn();
        var id = Group();
        // Twenty-eight values, L1 to L28, follow the name in the first row. The later assertion
        // shows they fill the member's columns in order: L1 goes to Illiteracy1, L15 to
        // SecondaryThird, L27 to UniversityYear5 and L28 to Note.
        var levels = Enumerable.Range(1, 28).Select(i => "L" + i);
        // The second row spells the name as هدي while the student is stored as هدى. The page still
        // shows the stored name, so the import matched the two spellings.
        var workbook = Site.Workbook(
            new[] { Site.Student("عبدالله", "721"), Site.Student("هدى", "722") },
            new[] { levels.Prepend("عبدالله").ToArray(), new[] { "هدي", "ناجح" } });
        var (path, html) = await client.Import("/ContinueEducationGroups", $"/ContinueEducationGroups/ExportExel/{id}", workbook);

        // A successful import redirects to the member list of that group.
        Assert.Equal($"/ContinueEducation/Index/{id}", path);
        Assert.Contains("تم استيراد البيانات بنجاح.", html);
        Assert.Contains("<td>هدى</td>", html);
        Assert.Contains("<td>ناجح</td>", html);
        var member = app.Db(db => db.ContinueEducation.Single(a => a.ContinueEducationGroupId == id && a.Illiteracy1 == "L1"));
        Assert.Equal(("L15", "L27", "L28"), (member.SecondaryThird, member.UniversityYear5, member.Note));
    }

    [Fact]
    public async Task ImportWithUnknownNameAddsNothingAndSaysSo()
    {
        var client = await app.SignedIn();
        var id = Group();
        var workbook = Site.Workbook(new[] { Site.Student("عبدالله", "721") }, new[] { new[] { "غريب", "ناجح" } });
        var (path, html) = await client.Import("/ContinueEducationGroups", $"/ContinueEducationGroups/ExportExel/{id}", workbook);
        // When a row names no known student, the import returns to the groups list and writes no
        // rows, not even for matched rows.
        Assert.Equal("/ContinueEducationGroups", path);
        Assert.Contains("تعذر استيراد البيانات", html);
        Assert.Equal(0, app.Db(db => db.ContinueEducation.Count(a => a.ContinueEducationGroupId == id)));
    }

    [Fact]
    public async Task AddAndEditMember()
    {
        var client = await app.SignedIn();
        var id = Group();
        var page = $"/ContinueEducation/Index/{id}";
        await client.Submit(page, "/ContinueEducation/Create", ("student.Name", "نبيل"), ("student.Phone", "730"),
            ("continueEducation.ContinueEducationGroupId", id.ToString()), ("continueEducation.First", "جيد"));
        Assert.Contains("<td>جيد</td>", await client.Page(page));

        var member = app.Db(db => db.ContinueEducation.Single(a => a.ContinueEducationGroupId == id));
        await client.Submit(page, "/ContinueEducation/Edit", ("StudentId", member.StudentId.ToString()), ("ContinueEducationId", member.Id.ToString()),
            ("studentDTO.Name", "نبيل أحمد"), ("studentDTO.Phone", "730"), ("continueEducationDTO.First", "ممتاز"));
        var html = await client.Page(page);
        Assert.Contains("<td>نبيل أحمد</td>", html);
        Assert.Contains("<td>ممتاز</td>", html);
    }

    [Fact]
    public async Task ImportWithoutFileAddsNothingAndUnknownGroupIsNotFound()
    {
        var client = await app.SignedIn();
        var id = Group();
        // With no file posted, the import returns to the groups list and adds nothing.
        var (path, _) = await client.Import("/ContinueEducationGroups", $"/ContinueEducationGroups/ExportExel/{id}", null);
        Assert.Equal("/ContinueEducationGroups", path);
        Assert.Equal(0, app.Db(db => db.ContinueEducation.Count(a => a.ContinueEducationGroupId == id)));

        // Posting to a group id that does not exist gives 404.
        var response = await client.PostAsync("/ContinueEducationGroups/ExportExel/99999", new MultipartFormDataContent());
        Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
    }
}

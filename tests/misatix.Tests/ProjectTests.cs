/*
 * Tests project import, manual creation and editing for a project group through the HTTP pages,
 * then checks the stored rows. Each test makes its own group so that counts stay scoped to that
 * group.
 */
using Microsoft.EntityFrameworkCore;
using misatix.Entities;

namespace misatix.Tests;

public class ProjectTests : IClassFixture<App>
{
    private readonly App app;

    public ProjectTests(App app) => this.app = app;

    private int Group() => app.Add(new ProjectGroup { Name = "قروض", Date = new DateTime(2024, 3, 1) }).Id;

    /// <summary>
    /// The contract date is a parameter so that one workbook serves both the dated case and the
    /// empty-date case. The second row's columns appear on the page as بقالة, the date and 7000.
    /// </summary>
    private static byte[] Workbook(string date) => Site.Workbook(
        new[] { Site.Student("خالد عمر", "711"), Site.Student("مريم حسن", "712") },
        new[]
        {
            new[] { "خالد عمر", "خياطة", date, "ماكينة", "الداعم", "5000", "" },
            new[] { "مريم حسن", "بقالة", date, "بضاعة", "الداعم", "7000", "جديد" }
        });

    [Fact]
    public async Task ImportAddsProjectsWithTheirStudents()
    {
        var client = await app.SignedIn();
        var id = Group();
        var (path, html) = await client.Import("/ProjectGroups", $"/ProjectGroups/ExportExel/{id}", Workbook("2024-05-01"));

        Assert.Equal($"/Project/Index/{id}", path);
        Assert.Contains("تم استيراد البيانات بنجاح.", html);
        Assert.Contains("<td>خالد عمر</td>", html);
        Assert.Contains("<td>بقالة</td>", html);
        Assert.Contains("<td>2024-05-01</td>", html);
        Assert.Contains("<td>7000</td>", html);
    }

    [Fact]
    public async Task ImportWithEmptyContractDateKeepsTheProjects()
    {
        var client = await app.SignedIn();
        var id = Group();
        var (path, _) = await client.Import("/ProjectGroups", $"/ProjectGroups/ExportExel/{id}", Workbook(""));
        Assert.Equal($"/Project/Index/{id}", path);
        // An empty date cell still imports both projects, with ContractSigningDate left null.
        Assert.Equal(2, app.Db(db => db.Project.Count(a => a.ProjectGroupId == id && a.ContractSigningDate == null)));
    }

    [Fact]
    public async Task ImportWithUnknownNameAddsNothingAndSaysSo()
    {
        var client = await app.SignedIn();
        var id = Group();
        // The only row names a student who is absent from the workbook's student list.
        var workbook = Site.Workbook(new[] { Site.Student("خالد عمر", "711") }, new[] { new[] { "سعيد", "خياطة", "2024-05-01", "ماكينة", "الداعم", "5000", "" } });
        var (path, html) = await client.Import("/ProjectGroups", $"/ProjectGroups/ExportExel/{id}", workbook);
        // An unmatched name sends the import back to the list with the failure message and no
        // projects.
        Assert.Equal("/ProjectGroups", path);
        Assert.Contains("تعذر استيراد البيانات", html);
        Assert.Equal(0, app.Db(db => db.Project.Count(a => a.ProjectGroupId == id)));
    }

    [Fact]
    public async Task AddAndEditProject()
    {
        var client = await app.SignedIn();
        var id = Group();
        var page = $"/Project/Index/{id}";
        // Create takes the student and project fields under the student. and project. prefixes,
        // and the group id is carried in project.ProjectGroupId.
        await client.Submit(page, "/Project/Create", ("student.Name", "ليلى"), ("student.City", "إب"), ("project.ProjectGroupId", id.ToString()),
            ("project.Name", "حلويات"), ("project.Required", "فرن"), ("project.SponsorName", "الداعم"), ("project.LoanAmount", "3000"));
        Assert.Contains("<td>حلويات</td>", await client.Page(page));

        var project = app.Db(db => db.Project.Single(a => a.ProjectGroupId == id));
        // Edit needs both record ids and takes fields under the studentDTO. and projectDTO.
        // prefixes.
        await client.Submit(page, "/Project/Edit", ("StudentId", project.StudentId.ToString()), ("ProjectId", project.Id.ToString()),
            ("studentDTO.Name", "ليلى"), ("studentDTO.City", "ذمار"),
            ("projectDTO.Name", "حلويات"), ("projectDTO.Required", "فرن"), ("projectDTO.SponsorName", "الداعم"), ("projectDTO.LoanAmount", "4500"));
        Assert.Contains("<td>4500</td>", await client.Page(page));
        // The city edit is stored on the student record itself.
        Assert.Equal("ذمار", app.Db(db => db.Students.Single(a => a.Id == project.StudentId).City));
    }

    [Fact]
    public async Task ImportWithoutFileAddsNothing()
    {
        var client = await app.SignedIn();
        var id = Group();
        // With no file posted, the import returns to the list and adds nothing.
        var (path, _) = await client.Import("/ProjectGroups", $"/ProjectGroups/ExportExel/{id}", null);
        Assert.Equal("/ProjectGroups", path);
        Assert.Equal(0, app.Db(db => db.Project.Count(a => a.ProjectGroupId == id)));
    }
}

/*
 * Checks that each report page counts enrolments by governorate, directorate and city, using only
 * programme groups or courses dated inside the requested range. The nested Seeded fixture stores a
 * fixed set of students and enrolments once, and every test in the class shares that data. Each
 * test signs in, fetches a report page, and reads the chart arrays that the page writes into
 * inline script. The tests then compare those arrays with expected label counts.
 */
using System.Text.Json;
using System.Text.RegularExpressions;
using misatix.Entities;
using misatix.Enums;
using misatix.Helpers;

namespace misatix.Tests;

public class ReportsTests : IClassFixture<ReportsTests.Seeded>
{
    /// <summary>
    /// Enrolments in all four programmes, on the range's ends, inside it and outside it.
    /// </summary>
    public class Seeded : App
    {
        public Seeded()
        {
            var first = new Student { Name = "أ", Governorate = "G1", Directorate = "D1", City = "C1" };
            var second = new Student { Name = "ب", Governorate = "G2", Directorate = "D1", City = "C2" };
            // This student has no governorate, directorate or city, so its enrolments fall under
            // the single fallback label in all three charts.
            var unknown = new Student { Name = "ج" };
            DateTime Day(int year, int month, int day) => new DateTime(year, month, day);
            var qalame = new QalameCourse { Date = Day(2024, 1, 1) };
            var later = new QalameCourse { Date = Day(2025, 1, 1) };
            var group = new ProjectGroup { Name = "p", Date = Day(2024, 12, 31) };
            // Dated one day before the range starts, so the enrolment of the first student in this
            // group must be left out of the Project counts.
            var earlier = new ProjectGroup { Name = "p", Date = Day(2023, 12, 31) };
            var continueEducation = new ContinueEducationGroup { Date = Day(2024, 6, 1) };
            var course = new GoodWorkmanshipCourse { Date = Day(2024, 6, 1), Type = TypeGoodWorkmanship.Course };
            var laterCourse = new GoodWorkmanshipCourse { Date = Day(2025, 6, 1), Type = TypeGoodWorkmanship.Course };
            // Each programme gets an enrolment on a range end or inside the range, plus one
            // outside it. The exception is ContinueEducation, where both students share the one
            // group inside the range.
            Add(new Qalame { Student = first, QalameCourse = qalame },
                new Qalame { Student = unknown, QalameCourse = qalame },
                new Qalame { Student = second, QalameCourse = later },
                new Project { Student = second, ProjectGroup = group, Name = "n", Required = "r", SponsorName = "s" },
                new Project { Student = first, ProjectGroup = earlier, Name = "n", Required = "r", SponsorName = "s" },
                new ContinueEducation { Student = first, ContinueEducationGroup = continueEducation },
                new ContinueEducation { Student = second, ContinueEducationGroup = continueEducation },
                new GoodWorkmanship { Student = unknown, GoodWorkmanshipCourse = course },
                new GoodWorkmanship { Student = first, GoodWorkmanshipCourse = laterCourse });
        }
    }

    private readonly Seeded app;

    public ReportsTests(Seeded app) => this.app = app;

    /// <summary>
    /// Pulls the JSON assigned to the named script constant out of the page and maps each label to
    /// its count. A repeated label would make ToDictionary throw.
    /// </summary>
    private static Dictionary<string, int> Chart(string html, string name) =>
        JsonSerializer.Deserialize<List<ChartData>>(Regex.Match(html, $"const {name} = (.*);").Groups[1].Value)!.ToDictionary(c => c.Label, c => c.Count);

    /// <summary>
    /// Genaral sums enrolments across all programmes rather than distinct students. G1 gets 2
    /// because the first student's Qalame and ContinueEducation enrolments are both in range. D1
    /// gets 4: first's Qalame, second's Project, and both ContinueEducation enrolments.
    /// </summary>
    [Theory]
    [InlineData("Qalame", "G1:1,غير معلوم:1", "D1:1,غير معلوم:1", "C1:1,غير معلوم:1")]
    [InlineData("Project", "G2:1", "D1:1", "C2:1")]
    [InlineData("ContinueEducation", "G1:1,G2:1", "D1:2", "C1:1,C2:1")]
    [InlineData("GoodWorkmanship", "غير معلوم:1", "غير معلوم:1", "غير معلوم:1")]
    [InlineData("Genaral", "G1:2,G2:2,غير معلوم:2", "D1:4,غير معلوم:2", "C1:2,C2:2,غير معلوم:2")]
    public async Task CountsEnrolmentsInTheRange(string report, string governorates, string directorates, string cities)
    {
        var client = await app.SignedIn();
        // Both ends count: the course dated 2024-01-01 and the group dated 2024-12-31 are
        // included.
        var html = await client.Page($"/Reports/{report}?from=2024-01-01&to=2024-12-31");

        // Turns "label:count" pairs separated by commas into a dictionary, so "D1:1,غير معلوم:1"
        // gives two entries with count 1.
        Dictionary<string, int> Expected(string counts) => counts.Split(',').Select(c => c.Split(':')).ToDictionary(c => c[0], c => int.Parse(c[1]));
        // Dictionary equality ignores order, but a missing or extra label fails the test.
        Assert.Equal(Expected(governorates), Chart(html, "govData"));
        Assert.Equal(Expected(directorates), Chart(html, "dirData"));
        Assert.Equal(Expected(cities), Chart(html, "cityData"));
    }

    [Fact]
    public async Task MissingDateShowsNoData()
    {
        var client = await app.SignedIn();
        // With no "to" value, the report shows the no-data message instead of charts.
        Assert.Contains("لا توجد بيانات في الفترة المحددة.", await client.Page("/Reports/Genaral?from=2024-01-01"));
    }
}

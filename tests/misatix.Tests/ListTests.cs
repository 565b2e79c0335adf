/*
 * Runs a create, edit and delete cycle through the forms of each list page, and checks the Arabic
 * name normalization that imports rely on.
 */
using System.Text.RegularExpressions;
using misatix.Helpers;

namespace misatix.Tests;

public class ListTests : IClassFixture<App>
{
    private readonly App app;

    public ListTests(App app) => this.app = app;

    /// <summary>
    /// GoodWorkmanshipCourses runs twice, once for each course type.
    /// </summary>
    [Theory]
    [InlineData("QalameCourses", "0")]
    [InlineData("ProjectGroups", "0")]
    [InlineData("ContinueEducationGroups", "0")]
    [InlineData("GoodWorkmanshipCourses", "0")]
    [InlineData("GoodWorkmanshipCourses", "1")]
    public async Task CreateEditAndDelete(string list, string type)
    {
        var client = await app.SignedIn();
        var url = "/" + list;
        // A Guid suffix keeps the name unique across the tests that share one App.
        var name = "دورة " + Guid.NewGuid().ToString("N");
        await client.Submit(url, url + "/Create", ("Name", name), ("Date", "2024-03-01"), ("City", "صنعاء"), ("Type", type), ("Note", ""));
        var html = await client.Page(url);
        // The lazy match takes the first /Index/ link after the name's cell, which is the new
        // row's id.
        var id = Regex.Match(html, $"<td>{name}</td>[\\s\\S]*?/Index/(\\d+)\"").Groups[1].Value;
        Assert.NotEmpty(id);

        await client.Submit(url, $"{url}/Edit/{id}", ("Id", id), ("Name", name + " ب"), ("Date", "2024-04-05"), ("City", "عدن"), ("Type", type));
        html = await client.Page(url);
        Assert.Contains($"<td>{name} ب</td>", html);
        Assert.Contains("<td>2024-04-05</td>", html);
        Assert.Contains("<td>عدن</td>", html);

        await client.Submit(url, $"{url}/Delete/{id}");
        Assert.DoesNotContain(name, await client.Page(url));
    }

    [Fact]
    public void NamesMatchAcrossSpellings()
    {
        // Surrounding spaces and diacritics are removed and أ becomes ا.
        Assert.Equal("احمد", ArabicHelper.NormalizeArabic(" أَحْمَد "));
        Assert.Equal(ArabicHelper.NormalizeArabic("إبراهيم آدم"), ArabicHelper.NormalizeArabic("ابراهيم ادم"));
        // ى and ي normalize to the same letter, and so do ة and ه.
        Assert.Equal(ArabicHelper.NormalizeArabic("مصطفى فاطمة"), ArabicHelper.NormalizeArabic("مصطفي فاطمه"));
        // Names with different letters stay different.
        Assert.NotEqual(ArabicHelper.NormalizeArabic("سالم"), ArabicHelper.NormalizeArabic("سليم"));
        // Null normalizes to an empty string.
        Assert.Equal("", ArabicHelper.NormalizeArabic(null!));
    }
}

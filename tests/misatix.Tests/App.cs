using System.Net;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;
using misatix.Data;
using OfficeOpenXml;

namespace misatix.Tests;

/// <summary>
/// The real app over a throwaway SQLite file, migrated at start as Program does.
/// </summary>
public class App : WebApplicationFactory<Program>
{
    private readonly string dbPath = Path.Combine(Path.GetTempPath(), $"misatix-test-{Guid.NewGuid():N}.db");

    protected override void ConfigureWebHost(IWebHostBuilder builder)
    {
        builder.UseSetting("ConnectionStrings:DefaultConnection", $"Data Source={dbPath}");
    }

    /// <summary>Runs work against the app's own database context.</summary>
    public T Db<T>(Func<MisatixDbContext, T> work)
    {
        using var scope = Services.CreateScope();
        return work(scope.ServiceProvider.GetRequiredService<MisatixDbContext>());
    }

    /// <summary>Saves new entities (with what they reference) and hands the first back.</summary>
    public T Add<T>(T entity, params object[] more) where T : class => Db(db =>
    {
        db.Add(entity);
        db.AddRange(more);
        db.SaveChanges();
        return entity;
    });

    /// <summary>A client that registered through the Identity pages and is signed in.</summary>
    public async Task<HttpClient> SignedIn()
    {
        var client = CreateClient();
        var page = await client.GetStringAsync("/Identity/Account/Register");
        var response = await client.PostAsync("/Identity/Account/Register?returnUrl=%2F", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["Input.Email"] = $"{Guid.NewGuid():N}@example.com",
            ["Input.Password"] = "Passw0rd!",
            ["Input.ConfirmPassword"] = "Passw0rd!",
            ["__RequestVerificationToken"] = Token(page)
        }));
        response.EnsureSuccessStatusCode();
        return client;
    }

    protected override void Dispose(bool disposing)
    {
        base.Dispose(disposing);
        SqliteConnection.ClearAllPools();
        File.Delete(dbPath);
    }

    public static string Token(string html) =>
        Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
}

public static class Site
{
    /// <summary>The page's HTML, with the encoder's character references decoded.</summary>
    public static async Task<string> Page(this HttpClient client, string url)
    {
        var response = await client.GetAsync(url);
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync());
    }

    /// <summary>Posts a form as the page at formPage would, with its antiforgery token.</summary>
    public static async Task<HttpResponseMessage> Submit(this HttpClient client, string formPage, string action, params (string Name, string Value)[] fields)
    {
        var token = App.Token(await client.GetStringAsync(formPage));
        var values = fields.Select(f => new KeyValuePair<string, string>(f.Name, f.Value)).Append(new("__RequestVerificationToken", token));
        return await client.PostAsync(action, new FormUrlEncodedContent(values));
    }

    /// <summary>
    /// Posts a workbook (or no file) to an import action, from the list page's form; returns the
    /// path it lands on and that page's HTML.
    /// </summary>
    public static async Task<(string Path, string Html)> Import(this HttpClient client, string formPage, string action, byte[]? workbook)
    {
        var content = new MultipartFormDataContent { { new StringContent(App.Token(await client.GetStringAsync(formPage))), "__RequestVerificationToken" } };
        if (workbook != null)
        {
            content.Add(new ByteArrayContent(workbook), "fileExel", "import.xlsx");
        }
        var response = await client.PostAsync(action, content);
        return (response.RequestMessage!.RequestUri!.AbsolutePath, WebUtility.HtmlDecode(await response.Content.ReadAsStringAsync()));
    }

    /// <summary>
    /// An import workbook: sheet 1 holds the students from row 3, columns B to M; sheet 2 holds
    /// rows from row 4, column B on, and header (row 2, column B on) where given.
    /// </summary>
    public static byte[] Workbook(string[][] students, string[][] rows, string[]? header = null)
    {
        using var package = new ExcelPackage();
        var studentSheet = package.Workbook.Worksheets.Add("students");
        var sheet = package.Workbook.Worksheets.Add("marks");
        studentSheet.Cells[1, 1].Value = "title";
        studentSheet.Cells[2, 2].Value = "name";
        sheet.Cells[1, 1].Value = "title";
        Fill(studentSheet, 3, students);
        Fill(sheet, 2, header == null ? Array.Empty<string[]>() : new[] { header });
        Fill(sheet, 4, rows);
        return package.GetAsByteArray();
    }

    private static void Fill(ExcelWorksheet sheet, int firstRow, string[][] rows)
    {
        for (int row = 0; row < rows.Length; row++)
        {
            for (int col = 0; col < rows[row].Length; col++)
            {
                sheet.Cells[firstRow + row, col + 2].Value = rows[row][col];
            }
        }
    }

    /// <summary>A student row of sheet 1: name, phone, then governorate, directorate and city.</summary>
    public static string[] Student(string name, string phone, string place = "") =>
        new[] { name, phone, "", "", place, place, place, "2001-02-03", "", "", "", "" };
}

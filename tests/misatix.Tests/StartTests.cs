/*
 * Checks application start-up: an anonymous visitor is redirected to sign-in, a signed-in user
 * sees the home page, and the database can be migrated down and back up.
 */
using System.Net;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

namespace misatix.Tests;

public class StartTests : IClassFixture<App>
{
    private readonly App app;

    public StartTests(App app) => this.app = app;

    [Fact]
    public async Task AnonymousVisitGoesToSignIn()
    {
        // Redirects are not followed, so the 302 response and its Location header can be checked
        // directly.
        var client = app.CreateClient(new() { AllowAutoRedirect = false });
        var response = await client.GetAsync("/");
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        Assert.StartsWith("/Identity/Account/Login", response.Headers.Location!.PathAndQuery);
    }

    [Fact]
    public async Task RegisteredUserGetsHomePage()
    {
        var client = await app.SignedIn();
        var html = await client.Page("/");
        Assert.Contains("id=\"student-select\"", html);
        Assert.Contains("تسجيل الخروج", html);
    }

    [Fact]
    public void CreateDbMigratesDownAndUpAgain()
    {
        app.Db(db =>
        {
            var migrator = db.GetService<IMigrator>();
            // Rolls back every migration applied after the named one.
            migrator.Migrate("00000000000000_CreateIdentitySchema");
            Assert.DoesNotContain("20250101000000_CreateDB", db.Database.GetAppliedMigrations());
            // The column alias is Value because SqlQueryRaw of a scalar type reads a column with
            // that name.
            Assert.Equal(0, db.Database.SqlQueryRaw<int>("SELECT count(*) AS Value FROM sqlite_master WHERE name IN ('Students', 'GoodWorkmanshipDiploma')").Single());
            // Migrate with no target reapplies all pending migrations, leaving the shared database
            // fully migrated and empty.
            migrator.Migrate();
            Assert.Empty(db.Database.GetPendingMigrations());
            Assert.Equal(0, db.Students.Count());
            return 0;
        });
    }
}

/*
 * Configures the web app: an SQLite-backed EF Core context, Identity with roles stored through
 * that context, MVC and Razor Pages, and the request pipeline.
 */
using Microsoft.EntityFrameworkCore;
using misatix.Data;

var builder = WebApplication.CreateBuilder(args);

builder.Services.AddDbContext<MisatixDbContext>(options =>
    options.UseSqlite(builder.Configuration.GetConnectionString("DefaultConnection")));
builder.Services.AddDefaultIdentity<ApplicationUser>()
    .AddRoles<ApplicationRole>()
    .AddEntityFrameworkStores<MisatixDbContext>();
builder.Services.AddControllersWithViews();
builder.Services.AddRazorPages();

var app = builder.Build();

using (var scope = app.Services.CreateScope())
{
    // Pending migrations run once before app.Run, so the schema is current before the first
    // request. A migration failure stops startup.
    scope.ServiceProvider.GetRequiredService<MisatixDbContext>().Database.Migrate();
}

app.UseStaticFiles();
app.UseRouting();
app.UseAuthentication();
app.UseAuthorization();

app.MapControllerRoute(
    name: "default",
    pattern: "{controller=Home}/{action=Index}/{id?}");
app.MapRazorPages();

app.Run();

public partial class Program { }

using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace misatix.Data.Migrations
{
    public partial class CreateDB : Migration
    {
        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // Tables are dropped in dependency order: tables that reference others go first, so no
            // foreign key still points at a table when it is dropped. Reordering can make the
            // rollback fail.
            migrationBuilder.DropTable("ContinueEducation");

            migrationBuilder.DropTable("GoodWorkmanship");

            migrationBuilder.DropTable("Project");

            migrationBuilder.DropTable("Qalame");

            migrationBuilder.DropTable("ContinueEducationGroup");

            migrationBuilder.DropTable("GoodWorkmanshipCourse");

            migrationBuilder.DropTable("ProjectGroup");

            migrationBuilder.DropTable("QalameCourse");

            // Students goes after every table above that may reference it.
            migrationBuilder.DropTable("Students");

            migrationBuilder.DropTable("GoodWorkmanshipDiploma");
        }
    }
}

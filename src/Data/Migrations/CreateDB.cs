/*
 * Builds the application's first SQLite schema through Entity Framework Core, and removes it
 * again. Up first creates the five tables that others point to: four dated group or course tables
 * and Students. It then creates four per-student record tables, each tied to Students and to one
 * of those groups, plus a table that holds only a key. Last, it adds a non-unique index on every
 * foreign key column. Down drops the same ten tables, dependents first, so no table is removed
 * while another still points to it.
 */
using System;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace misatix.Data.Migrations
{
    [DbContext(typeof(MisatixDbContext))]
    [Migration("20250101000000_CreateDB")]
    public partial class CreateDB : Migration
    {
        /// <inheritdoc />
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // ContinueEducationGroup is created before ContinueEducation, because that table's
            // foreign key names this one as its principal. Only Id and Date are required here. The
            // Sqlite:Autoincrement annotation makes the provider emit AUTOINCREMENT, so ids of
            // deleted rows are not reused: with rows 1 to 3 present and row 3 deleted, the next
            // insert gets 4, not 3.
            migrationBuilder.CreateTable(
                name: "ContinueEducationGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Date = table.Column<DateTime>(type: "date", nullable: false),
                    City = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    // This Id is the principal column for
                    // ContinueEducation.ContinueEducationGroupId, declared further down.
                    table.PrimaryKey("PK_ContinueEducationGroup", x => x.Id);
                });

            // Same layout as the other group tables, plus a required integer Type and a nullable
            // GoodWorkmanshipCourseId. That column points back into this same table, so one course
            // row can refer to another; null means it refers to none.
            migrationBuilder.CreateTable(
                name: "GoodWorkmanshipCourse",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Date = table.Column<DateTime>(type: "date", nullable: false),
                    City = table.Column<string>(type: "TEXT", nullable: true),
                    Type = table.Column<int>(type: "INTEGER", nullable: false),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    GoodWorkmanshipCourseId = table.Column<int>(type: "INTEGER", nullable: true)
                },
                constraints: table =>
                {
                    // The key Id is both the target of GoodWorkmanship.GoodWorkmanshipCourseId and
                    // of this table's own GoodWorkmanshipCourseId column.
                    table.PrimaryKey("PK_GoodWorkmanshipCourse", x => x.Id);
                    // A self-referencing key with cascade delete. When SQLite enforces foreign
                    // keys, deleting course 1 also deletes every course whose
                    // GoodWorkmanshipCourseId is 1, then any courses pointing at those, and so on
                    // down the chain.
                    table.ForeignKey(
                        name: "FK_GoodWorkmanshipCourse_GoodWorkmanshipCourse_GoodWorkmanshipCourseId",
                        column: x => x.GoodWorkmanshipCourseId,
                        principalTable: "GoodWorkmanshipCourse",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Unlike the other three group tables, ProjectGroup declares Name as NOT NULL, so an
            // insert without a name is rejected by the database.
            migrationBuilder.CreateTable(
                name: "ProjectGroup",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Date = table.Column<DateTime>(type: "date", nullable: false),
                    City = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ProjectGroup", x => x.Id);
                });

            // Same column layout as ContinueEducationGroup; it serves as the principal table for
            // Qalame.QalameCourseId.
            migrationBuilder.CreateTable(
                name: "QalameCourse",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: true),
                    Date = table.Column<DateTime>(type: "date", nullable: false),
                    City = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_QalameCourse", x => x.Id);
                });

            // Students is the shared principal: each of the four per-student tables below carries
            // a required StudentId pointing here. Only Name is required. Phone numbers and years
            // are stored as TEXT, so the database does no numeric checking on them. Unlike the
            // group tables' Date columns, both date columns here accept null.
            migrationBuilder.CreateTable(
                name: "Students",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    Phone = table.Column<string>(type: "TEXT", nullable: true),
                    Whatsapp = table.Column<string>(type: "TEXT", nullable: true),
                    PhoneGuardian = table.Column<string>(type: "TEXT", nullable: true),
                    Governorate = table.Column<string>(type: "TEXT", nullable: true),
                    Directorate = table.Column<string>(type: "TEXT", nullable: true),
                    City = table.Column<string>(type: "TEXT", nullable: true),
                    DateBirth = table.Column<DateTime>(type: "date", nullable: true),
                    Job = table.Column<string>(type: "TEXT", nullable: true),
                    AcademicYear = table.Column<string>(type: "TEXT", nullable: true),
                    GraduationYear = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    DateOfRegistration = table.Column<DateTime>(type: "date", nullable: true)
                },
                constraints: table =>
                {
                    // Students.Id is referenced by four foreign keys below, all with cascade
                    // delete, so removing one student reaches into every record table.
                    table.PrimaryKey("PK_Students", x => x.Id);
                });

            // Links one student to one ContinueEducationGroup. The many stage columns are optional
            // TEXT values. Both foreign key columns are NOT NULL, so a row cannot exist without
            // both parents. Nothing declares the pair unique, so the database accepts several rows
            // for the same student and group.
            migrationBuilder.CreateTable(
                name: "ContinueEducation",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Illiteracy1 = table.Column<string>(type: "TEXT", nullable: true),
                    Illiteracy2 = table.Column<string>(type: "TEXT", nullable: true),
                    FollowUp = table.Column<string>(type: "TEXT", nullable: true),
                    First = table.Column<string>(type: "TEXT", nullable: true),
                    Second = table.Column<string>(type: "TEXT", nullable: true),
                    Third = table.Column<string>(type: "TEXT", nullable: true),
                    Fourth = table.Column<string>(type: "TEXT", nullable: true),
                    Fifth = table.Column<string>(type: "TEXT", nullable: true),
                    Sixth = table.Column<string>(type: "TEXT", nullable: true),
                    Seventh = table.Column<string>(type: "TEXT", nullable: true),
                    Eighth = table.Column<string>(type: "TEXT", nullable: true),
                    Ninth = table.Column<string>(type: "TEXT", nullable: true),
                    FirstSecondary = table.Column<string>(type: "TEXT", nullable: true),
                    SecondSecondary = table.Column<string>(type: "TEXT", nullable: true),
                    SecondaryThird = table.Column<string>(type: "TEXT", nullable: true),
                    InstituteEntity = table.Column<string>(type: "TEXT", nullable: true),
                    InstituteSpecialty = table.Column<string>(type: "TEXT", nullable: true),
                    FirstInstitute = table.Column<string>(type: "TEXT", nullable: true),
                    SecondInstitute = table.Column<string>(type: "TEXT", nullable: true),
                    InstituteThird = table.Column<string>(type: "TEXT", nullable: true),
                    UniversityEntity = table.Column<string>(type: "TEXT", nullable: true),
                    UniversitySpecialty = table.Column<string>(type: "TEXT", nullable: true),
                    UniversityYear1 = table.Column<string>(type: "TEXT", nullable: true),
                    UniversityYear2 = table.Column<string>(type: "TEXT", nullable: true),
                    UniversityYear3 = table.Column<string>(type: "TEXT", nullable: true),
                    UniversityYear4 = table.Column<string>(type: "TEXT", nullable: true),
                    UniversityYear5 = table.Column<string>(type: "TEXT", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: false),
                    ContinueEducationGroupId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_ContinueEducation", x => x.Id);
                    // Deleting a ContinueEducationGroup row deletes every ContinueEducation row
                    // whose ContinueEducationGroupId matches it.
                    table.ForeignKey(
                        name: "FK_ContinueEducation_ContinueEducationGroup_ContinueEducationGroupId",
                        column: x => x.ContinueEducationGroupId,
                        principalTable: "ContinueEducationGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Deleting a student cascades here as well as into GoodWorkmanship, Project
                    // and Qalame. For example, removing student 5 removes every row with StudentId
                    // 5 in all four tables.
                    table.ForeignKey(
                        name: "FK_ContinueEducation_Students_StudentId",
                        column: x => x.StudentId,
                        principalTable: "Students",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // All score columns are nullable integers, so a record can be inserted before any
            // results exist. Absence is TEXT here, while the comparable TotalAbsence in Qalame is
            // an integer.
            migrationBuilder.CreateTable(
                name: "GoodWorkmanship",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Attendees = table.Column<int>(type: "INTEGER", nullable: true),
                    Duties = table.Column<int>(type: "INTEGER", nullable: true),
                    Exam = table.Column<int>(type: "INTEGER", nullable: true),
                    Result = table.Column<int>(type: "INTEGER", nullable: true),
                    Absence = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: false),
                    GoodWorkmanshipCourseId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GoodWorkmanship", x => x.Id);
                    // Deleting a course removes its GoodWorkmanship rows. Through the
                    // self-referencing cascade above, it also removes the rows of any descendant
                    // courses that get deleted along with it.
                    table.ForeignKey(
                        name: "FK_GoodWorkmanship_GoodWorkmanshipCourse_GoodWorkmanshipCourseId",
                        column: x => x.GoodWorkmanshipCourseId,
                        principalTable: "GoodWorkmanshipCourse",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Ties each GoodWorkmanship row to its student; cascades on student deletion.
                    table.ForeignKey(
                        name: "FK_GoodWorkmanship_Students_StudentId",
                        column: x => x.StudentId,
                        principalTable: "Students",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Name, Required and SponsorName are NOT NULL, so all three must be supplied on
            // insert. LoanAmount is a nullable REAL holding a double, so amounts are binary
            // floating point rather than exact decimals.
            migrationBuilder.CreateTable(
                name: "Project",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Name = table.Column<string>(type: "TEXT", nullable: false),
                    ContractSigningDate = table.Column<DateTime>(type: "date", nullable: true),
                    Required = table.Column<string>(type: "TEXT", nullable: false),
                    SponsorName = table.Column<string>(type: "TEXT", nullable: false),
                    LoanAmount = table.Column<double>(type: "REAL", nullable: true),
                    Note = table.Column<string>(type: "TEXT", nullable: true),
                    ReasonOfStop = table.Column<string>(type: "TEXT", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: false),
                    ProjectGroupId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Project", x => x.Id);
                    // Deleting a ProjectGroup removes all Project rows that reference it.
                    table.ForeignKey(
                        name: "FK_Project_ProjectGroup_ProjectGroupId",
                        column: x => x.ProjectGroupId,
                        principalTable: "ProjectGroup",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    // Ties each Project row to its student; cascades on student deletion.
                    table.ForeignKey(
                        name: "FK_Project_Students_StudentId",
                        column: x => x.StudentId,
                        principalTable: "Students",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // Ten nullable integer scores per student and course. FinalResult is an ordinary
            // stored column, not something the database derives from the other scores.
            migrationBuilder.CreateTable(
                name: "Qalame",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Duties = table.Column<int>(type: "INTEGER", nullable: true),
                    Participate = table.Column<int>(type: "INTEGER", nullable: true),
                    Attendees = table.Column<int>(type: "INTEGER", nullable: true),
                    Quiz = table.Column<int>(type: "INTEGER", nullable: true),
                    Reading = table.Column<int>(type: "INTEGER", nullable: true),
                    Exam = table.Column<int>(type: "INTEGER", nullable: true),
                    Writing = table.Column<int>(type: "INTEGER", nullable: true),
                    Interview = table.Column<int>(type: "INTEGER", nullable: true),
                    FinalResult = table.Column<int>(type: "INTEGER", nullable: true),
                    TotalAbsence = table.Column<int>(type: "INTEGER", nullable: true),
                    StudentId = table.Column<int>(type: "INTEGER", nullable: false),
                    QalameCourseId = table.Column<int>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Qalame", x => x.Id);
                    // Deleting a QalameCourse removes every Qalame row that references it.
                    table.ForeignKey(
                        name: "FK_Qalame_QalameCourse_QalameCourseId",
                        column: x => x.QalameCourseId,
                        principalTable: "QalameCourse",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                    table.ForeignKey(
                        name: "FK_Qalame_Students_StudentId",
                        column: x => x.StudentId,
                        principalTable: "Students",
                        principalColumn: "Id",
                        onDelete: ReferentialAction.Cascade);
                });

            // A table with only its key. No foreign key points to it or from it, so its place in
            // the creation and drop order is unconstrained.
            migrationBuilder.CreateTable(
                name: "GoodWorkmanshipDiploma",
                columns: table => new
                {
                    Id = table.Column<int>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_GoodWorkmanshipDiploma", x => x.Id);
                });

            // SQLite does not index child key columns on its own, so each foreign key column gets
            // a non-unique index here. These speed up lookups by group or student, and also the
            // searches that cascade deletes make for child rows.
            migrationBuilder.CreateIndex(
                name: "IX_ContinueEducation_ContinueEducationGroupId",
                table: "ContinueEducation",
                column: "ContinueEducationGroupId");

            // Supports finding all ContinueEducation rows of one student, including during a
            // cascade from Students.
            migrationBuilder.CreateIndex(
                name: "IX_ContinueEducation_StudentId",
                table: "ContinueEducation",
                column: "StudentId");

            migrationBuilder.CreateIndex(
                name: "IX_GoodWorkmanship_GoodWorkmanshipCourseId",
                table: "GoodWorkmanship",
                column: "GoodWorkmanshipCourseId");

            migrationBuilder.CreateIndex(
                name: "IX_GoodWorkmanship_StudentId",
                table: "GoodWorkmanship",
                column: "StudentId");

            // Indexes the self-referencing column, so finding the courses that point at a given
            // course does not scan the whole table.
            migrationBuilder.CreateIndex(
                name: "IX_GoodWorkmanshipCourse_GoodWorkmanshipCourseId",
                table: "GoodWorkmanshipCourse",
                column: "GoodWorkmanshipCourseId");

            migrationBuilder.CreateIndex(
                name: "IX_Project_ProjectGroupId",
                table: "Project",
                column: "ProjectGroupId");

            // Same purpose as the other StudentId indexes, for Project rows.
            migrationBuilder.CreateIndex(
                name: "IX_Project_StudentId",
                table: "Project",
                column: "StudentId");

            migrationBuilder.CreateIndex(
                name: "IX_Qalame_QalameCourseId",
                table: "Qalame",
                column: "QalameCourseId");

            // Last of the nine foreign key indexes; each one is dropped automatically with its
            // table in Down.
            migrationBuilder.CreateIndex(
                name: "IX_Qalame_StudentId",
                table: "Qalame",
                column: "StudentId");
        }

        /// <inheritdoc />
        protected override void Down(MigrationBuilder migrationBuilder)
        {
            // The four tables holding foreign keys are dropped first. That way, when the tables
            // they reference go, nothing points at them any more.
            migrationBuilder.DropTable("ContinueEducation");

            migrationBuilder.DropTable("GoodWorkmanship");

            migrationBuilder.DropTable("Project");

            migrationBuilder.DropTable("Qalame");

            // The referenced group tables are dropped only after all their dependents are gone.
            migrationBuilder.DropTable("ContinueEducationGroup");

            // GoodWorkmanshipCourse is referenced only by its own column once GoodWorkmanship is
            // gone, so dropping it here leaves no outside reference behind.
            migrationBuilder.DropTable("GoodWorkmanshipCourse");

            migrationBuilder.DropTable("ProjectGroup");

            migrationBuilder.DropTable("QalameCourse");

            // Students goes after all four record tables that referenced it.
            migrationBuilder.DropTable("Students");

            // Independent of all other tables, so dropping it last is not required by any key.
            migrationBuilder.DropTable("GoodWorkmanshipDiploma");
        }
    }
}

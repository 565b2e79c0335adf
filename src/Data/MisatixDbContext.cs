/*
 * EF Core context that combines the ASP.NET Core Identity tables, keyed by string ids, with the
 * program and student tables. Each program has a group or course table and a per-student result
 * table that links to Student.
 */
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;
using misatix.Entities;

namespace misatix.Data
{
    public class MisatixDbContext : IdentityDbContext<ApplicationUser, ApplicationRole, string>
    {
        public MisatixDbContext(DbContextOptions<MisatixDbContext> options) : base(options)
        {
        }

        public virtual DbSet<ContinueEducation> ContinueEducation   { get; set; }
        public virtual DbSet<ContinueEducationGroup> ContinueEducationGroup { get; set; }
       
        public virtual DbSet<GoodWorkmanship> GoodWorkmanship { get; set; }
        public virtual DbSet<GoodWorkmanshipCourse> GoodWorkmanshipCourse { get; set; }
        
        public virtual DbSet<Project> Project { get; set; }         
        public virtual DbSet<ProjectGroup> ProjectGroup { get; set; }

        public virtual DbSet<Qalame> Qalame { get; set; }         
        public virtual DbSet<QalameCourse> QalameCourse { get; set; }

        /// <summary>
        /// By convention, table names follow these property names, so this is the only plural table
        /// name.
        /// </summary>
        public virtual DbSet<Student> Students { get; set; }
    }
}

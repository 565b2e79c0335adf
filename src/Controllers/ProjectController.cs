/*
 * Lists, adds and edits the projects of one project group, where each project is tied to a Student
 * row. Index filters projects by the group id and loads each project's Student. Create and Edit
 * both take a Student and a Project bound from the same posted form. Each action redirects back to
 * Index with the project's ProjectGroupId, so the user always returns to the group that was
 * changed.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.EntityFrameworkCore;
using misatix.Data;
using misatix.Entities;

namespace misatix.Controllers
{
    public class ProjectController : Controller //مشاريع
    {
        /// <summary>
        /// Request-scoped context injected through the constructor. Every action reads and writes
        /// through it.
        /// </summary>
        private readonly MisatixDbContext _context;

        public ProjectController(MisatixDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index(int id)
        {
            // Kept in ViewBag so the view still has the group id when no project matches it.
            ViewBag.ProjectGroupId = id;
            // Include loads each Student in the same query, so the view can show student fields
            // without further queries.
            var projects = await _context.Project.Where(a => a.ProjectGroupId == id).Include(a => a.Student).ToListAsync();
            return View(projects);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(Student student, Project project)
        {
            // Setting the navigation makes EF insert the new Student together with the project and
            // fill in the foreign key, all in the single SaveChangesAsync below.
            project.Student = student;
            await _context.Project.AddAsync(project);
            await _context.SaveChangesAsync();
            return RedirectToAction("Index", new { id = project.ProjectGroupId });
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Edit(int StudentId, int ProjectId, Student studentDTO, Project projectDTO)
        {
            // FirstAsync throws InvalidOperationException when no row has this id. Nothing catches
            // it here, so the request fails before any field is changed.
            var student = await _context.Students.Where(a => a.Id == StudentId).FirstAsync();
            student.Name = studentDTO.Name;
            student.Phone = studentDTO.Phone;
            student.Whatsapp = studentDTO.Whatsapp;
            student.PhoneGuardian = studentDTO.PhoneGuardian;
            student.Governorate = studentDTO.Governorate;
            student.Directorate = studentDTO.Directorate;
            student.City = studentDTO.City;
            student.DateBirth = studentDTO.DateBirth;
            student.Job = studentDTO.Job;
            student.AcademicYear = studentDTO.AcademicYear;
            student.GraduationYear = studentDTO.GraduationYear;
            student.Note = studentDTO.Note;
          

            // Only the fields below are copied. ProjectGroupId keeps its stored value, which is
            // why the redirect returns to the project's original group.
            var project = await _context.Project.Where(a => a.Id == ProjectId).FirstAsync();
            project.Name = projectDTO.Name;
            project.ContractSigningDate = projectDTO.ContractSigningDate;
            project.Required = projectDTO.Required;
            project.SponsorName = projectDTO.SponsorName;
            project.LoanAmount = projectDTO.LoanAmount;
            project.Note = projectDTO.Note;

            // Both entities are already tracked from the queries above. Update marks all their
            // columns as modified, and one SaveChangesAsync writes both rows.
            _context.Students.Update(student);
            _context.Project.Update(project);
            await _context.SaveChangesAsync();
            return RedirectToAction("Index", new { id = project.ProjectGroupId });
        }
    }
}

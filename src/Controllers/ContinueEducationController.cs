/*
 * Lists and maintains the education-progress records of one group. Index loads a group's records
 * with their students. Create stores a new record together with a new student bound from the same
 * form. Edit overwrites chosen fields of an existing student and record. Both write actions
 * redirect to Index with the record's group id, so the user lands on the list the record belongs
 * to.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using misatix.Entities;
using misatix.Data;

namespace misatix.Controllers
{
    public class ContinueEducationController : Controller
    {
        private readonly MisatixDbContext _context;
        public ContinueEducationController(MisatixDbContext context)
        {
            _context = context;
        }

        public async Task<IActionResult> Index(int id)
        {
            // The group id is passed on its own so the view still has it when the group has no
            // records yet.
            ViewBag.ContinueEducationGroupId = id;
            // Include loads each record's Student in the same query, so the view can read student
            // fields without further loads.
            var continueEducations = await _context.ContinueEducation
                .Where(a => a.ContinueEducationGroupId == id)
                .Include(a => a.Student)
                .ToListAsync();

            return View(continueEducations);
        }

        [HttpPost]
        [ValidateAntiForgeryToken]
        public async Task<IActionResult> Create(Student student, ContinueEducation continueEducation)
        {
            // Setting the bound student as the navigation makes AddAsync insert the student as
            // well, and the save links the two rows.
            continueEducation.Student = student;
            await _context.ContinueEducation.AddAsync(continueEducation);
            await _context.SaveChangesAsync();
            return RedirectToAction("Index", new { id = continueEducation.ContinueEducationGroupId });
        }

    [HttpPost]
    [ValidateAntiForgeryToken]
    public async Task<IActionResult> Edit(int StudentId,int ContinueEducationId, Student studentDTO, ContinueEducation continueEducationDTO)
{
    // FirstAsync throws when no row has the given id, so an unknown StudentId or
    // ContinueEducationId ends the request before anything is saved. Only Name and Phone are
    // copied to the student; its other columns keep their stored values.
    var student = await _context.Students.FirstAsync(a => a.Id == StudentId);
    student.Name = studentDTO.Name;
    student.Phone = studentDTO.Phone;
    var continueEducation = await _context.ContinueEducation.FirstAsync(a => a.Id == ContinueEducationId);

    // Every progress field and the note are copied from the form, so a field posted empty replaces
    // the stored value. The group id and the student link are not copied and stay as stored.
    continueEducation.Illiteracy1 = continueEducationDTO.Illiteracy1;
    continueEducation.Illiteracy2 = continueEducationDTO.Illiteracy2;
    continueEducation.FollowUp = continueEducationDTO.FollowUp;
    continueEducation.First = continueEducationDTO.First;
    continueEducation.Second = continueEducationDTO.Second;
    continueEducation.Third = continueEducationDTO.Third;
    continueEducation.Fourth = continueEducationDTO.Fourth;
    continueEducation.Fifth = continueEducationDTO.Fifth;
    continueEducation.Sixth = continueEducationDTO.Sixth;
    continueEducation.Seventh = continueEducationDTO.Seventh;
    continueEducation.Eighth = continueEducationDTO.Eighth;
    continueEducation.Ninth = continueEducationDTO.Ninth;
    continueEducation.FirstSecondary = continueEducationDTO.FirstSecondary;
    continueEducation.SecondSecondary = continueEducationDTO.SecondSecondary;
    continueEducation.SecondaryThird = continueEducationDTO.SecondaryThird;
    continueEducation.InstituteEntity = continueEducationDTO.InstituteEntity;
    continueEducation.InstituteSpecialty = continueEducationDTO.InstituteSpecialty;
    continueEducation.FirstInstitute = continueEducationDTO.FirstInstitute;
    continueEducation.SecondInstitute = continueEducationDTO.SecondInstitute;
    continueEducation.InstituteThird = continueEducationDTO.InstituteThird;
    continueEducation.UniversityEntity = continueEducationDTO.UniversityEntity;
    continueEducation.UniversitySpecialty = continueEducationDTO.UniversitySpecialty;
    continueEducation.UniversityYear1 = continueEducationDTO.UniversityYear1;
    continueEducation.UniversityYear2 = continueEducationDTO.UniversityYear2;
    continueEducation.UniversityYear3 = continueEducationDTO.UniversityYear3;
    continueEducation.UniversityYear4 = continueEducationDTO.UniversityYear4;
    continueEducation.UniversityYear5 = continueEducationDTO.UniversityYear5;
    continueEducation.Note = continueEducationDTO.Note;
    

    _context.Students.Update(student);
    _context.ContinueEducation.Update(continueEducation);
    // Both entities are already tracked from the queries above; one SaveChangesAsync writes the
    // student and the record together.
    await _context.SaveChangesAsync();

    return RedirectToAction("Index", new { id = continueEducation.ContinueEducationGroupId });
}

    

}

}

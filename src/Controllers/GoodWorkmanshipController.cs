/*
 * Shows good-workmanship records, with their course and student, for one course or for a parent
 * entry together with the courses beneath it.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using misatix.Data;
using misatix.Entities;
using misatix.Enums;

namespace misatix.Controllers
{

    public class GoodWorkmanshipController : Controller
    {
        private readonly MisatixDbContext _context;
        public GoodWorkmanshipController(MisatixDbContext context)
        {
            _context = context;
        }


        public async Task<IActionResult> Index(int id)
        {



            var type = await _context.GoodWorkmanshipCourse
                      .Where(a => a.Id == id)
                      .Select(a => a.Type)
                      .FirstOrDefaultAsync();


            // A Course id lists only records attached to it directly. Any other type is treated as
            // a parent, so the list also holds records of every entry whose
            // GoodWorkmanshipCourseId points to it.
            if (type == TypeGoodWorkmanship.Course)
            {
                var goodWorkmanship = await _context.GoodWorkmanship.Where(a => a.GoodWorkmanshipCourseId == id).Include(a => a.GoodWorkmanshipCourse).Include(a => a.Student).ToListAsync();
                return View(goodWorkmanship);


            }
            else
            {
                // For example, a non-Course id 5 with child entries 7 and 9 lists records whose
                // course id is 5, 7 or 9.
                var ids = await _context.GoodWorkmanshipCourse
                        .Where(a => a.GoodWorkmanshipCourseId == id)
                        .Select(a => a.Id)
                        .ToListAsync();
                var goodWorkmanship = await _context.GoodWorkmanship.Where(a => a.GoodWorkmanshipCourseId == id || ids.Contains(a.GoodWorkmanshipCourseId)).Include(a => a.GoodWorkmanshipCourse).Include(a => a.Student).ToListAsync();
                return View(goodWorkmanship);

            }



        }

    }
}

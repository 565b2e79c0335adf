/*
 * Turns enrollment records into location statistics for charts. Each action takes an optional date
 * range, and only when both ends are given does it query one or more record sets. It keeps records
 * whose parent course or group date lies in the range, and projects each record's student to
 * governorate, directorate and city, with a placeholder for missing values. The rows are then
 * grouped in memory three times, once per location level, into label/count pairs that make up the
 * view model. Four actions each cover one record set, and Genaral joins all four before grouping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;

using misatix.Data;


using Microsoft.EntityFrameworkCore;
using misatix.Helpers;

namespace misatix.Controllers
{
    /// <summary>
    /// MVC controller in which every action returns its default view with a StatisticsViewModel and
    /// passes the requested range back through ViewBag.
    /// </summary>
    public class ReportsController : Controller
    {
        /// <summary>
        /// Database context from dependency injection, shared by all actions of this controller
        /// instance.
        /// </summary>
        private readonly MisatixDbContext _context;


        /// <summary>
        /// Receives the context from the container; no other state is set up here.
        /// </summary>
        public ReportsController(MisatixDbContext context)
        {
            _context = context;

        
        }





        /// <summary>
        /// Counts Qalame records whose QalameCourse date falls in the range, by student location.
        /// Both bounds are inclusive, so a to value at midnight takes in only records dated at or
        /// before that exact instant.
        /// </summary>
        public async Task<IActionResult> Qalame(DateTime? from, DateTime? to)
        {
            // The range goes back to the view as received, nulls included, so the view can show
            // what was asked for.
            ViewBag.From = from;
            ViewBag.To = to;

            // Starts empty so that a request missing either date still renders, with three empty
            // statistics lists.
            var list = new List<Helpers.ReportData>();

            // Both dates are required: a single bound is treated like none, and no query runs.
            if (from != null && to != null)
            {




              // Filtering and projection run in the database. The null checks put the same
              // placeholder text at each level, so students lacking a value are counted together
              // under one label instead of being dropped.
              var list2 =  _context.Qalame.Where(a=>a.QalameCourse.Date>=from &&a.QalameCourse.Date <=to )
                    .Select(a => new ReportData
                    {
                         Governorate = a.Student.Governorate ?? "غير معلوم",
                        Directorate = a.Student.Directorate ?? "غير معلوم",
                        City = a.Student.City ?? "غير معلوم"
                    });

                // Loads the rows into memory, where all the grouping below takes place.
                list = await list2.ToListAsync();
            }



            // بيانات لكل مستوى
            var GovernorateStats = list.GroupBy(a => a.Governorate)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();


            // Each grouping gives one entry per distinct label, in order of first appearance in
            // the list. Example: rows with directorates X, X and null give X with 2 and the
            // placeholder with 1.
            var DirectorateStats = list.GroupBy(a => a.Directorate)
    .Select(g => new ChartData
    {
        Label = g.Key,
        Count = g.Count()
    }).ToList();


            // The three levels are grouped independently, so the same city name under two
            // different directorates merges into one label with the summed count.
            var CityStats = list.GroupBy(a => a.City)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();

            // ربط بجميع البيانات
            var vm = new StatisticsViewModel
            {
                GovernorateStats = GovernorateStats,
                DirectorateStats = DirectorateStats,
                CityStats = CityStats
            };

            // Renders the view named after the action with the three lists.
            return View(vm);
        }



        /// <summary>
        /// Same pipeline as Qalame, but over Project records dated by their ProjectGroup.
        /// </summary>
        public async Task<IActionResult> Project(DateTime? from, DateTime? to)
        {
            ViewBag.From = from;
            ViewBag.To = to;

            var list = new List<Helpers.ReportData>();

            if (from != null && to != null)
            {
                var list2 = _context.Project.Where(a => a.ProjectGroup.Date >= from && a.ProjectGroup.Date <= to)
                    .Select(a => new ReportData
                    {
                        Governorate = a.Student.Governorate ?? "غير معلوم",
                        Directorate = a.Student.Directorate ?? "غير معلوم",
                        City = a.Student.City ?? "غير معلوم"
                    });

                list = await list2.ToListAsync();

            }



            // بيانات لكل مستوى
            var GovernorateStats = list.GroupBy(a => a.Governorate)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();


            var DirectorateStats = list.GroupBy(a => a.Directorate)
    .Select(g => new ChartData
    {
        Label = g.Key,
        Count = g.Count()
    }).ToList();


            var CityStats = list.GroupBy(a => a.City)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();

            // ربط بجميع البيانات
            var vm = new StatisticsViewModel
            {
                GovernorateStats = GovernorateStats,
                DirectorateStats = DirectorateStats,
                CityStats = CityStats
            };

            return View(vm);
        }



        /// <summary>
        /// Same pipeline over ContinueEducation records dated by their ContinueEducationGroup.
        /// </summary>
        public async Task<IActionResult> ContinueEducation(DateTime? from, DateTime? to)
        {
            ViewBag.From = from;
            ViewBag.To = to;

            var list = new List<Helpers.ReportData>();

            if (from != null && to != null)
            {

                var list2 = _context.ContinueEducation.Where(a => a.ContinueEducationGroup.Date >= from && a.ContinueEducationGroup.Date <= to)
                    .Select(a => new ReportData
                    {
                        Governorate = a.Student.Governorate ?? "غير معلوم",
                        Directorate = a.Student.Directorate ?? "غير معلوم",
                        City = a.Student.City ?? "غير معلوم"
                    });

                list = await list2.ToListAsync();
            }



            // بيانات لكل مستوى
            var GovernorateStats = list.GroupBy(a => a.Governorate)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();


            var DirectorateStats = list.GroupBy(a => a.Directorate)
    .Select(g => new ChartData
    {
        Label = g.Key,
        Count = g.Count()
    }).ToList();


            var CityStats = list.GroupBy(a => a.City)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();

            // ربط بجميع البيانات
            var vm = new StatisticsViewModel
            {
                GovernorateStats = GovernorateStats,
                DirectorateStats = DirectorateStats,
                CityStats = CityStats
            };

            return View(vm);
        }


        /// <summary>
        /// Same pipeline over GoodWorkmanship records dated by their GoodWorkmanshipCourse.
        /// </summary>
        public async Task<IActionResult> GoodWorkmanship(DateTime? from, DateTime? to)
        {
            ViewBag.From = from;
            ViewBag.To = to;

            var list = new List<Helpers.ReportData>();

            if (from != null && to != null)
            {

                var list2 = _context.GoodWorkmanship.Where(a => a.GoodWorkmanshipCourse.Date >= from && a.GoodWorkmanshipCourse.Date <= to)
                    .Select(a => new ReportData
                    {
                        Governorate = a.Student.Governorate ?? "غير معلوم",
                        Directorate = a.Student.Directorate ?? "غير معلوم",
                        City = a.Student.City ?? "غير معلوم"
                    });

                list = await list2.ToListAsync();
            }



            // بيانات لكل مستوى
            var GovernorateStats = list.GroupBy(a => a.Governorate)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();


            var DirectorateStats = list.GroupBy(a => a.Directorate)
    .Select(g => new ChartData
    {
        Label = g.Key,
        Count = g.Count()
    }).ToList();


            var CityStats = list.GroupBy(a => a.City)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();

            // ربط بجميع البيانات
            var vm = new StatisticsViewModel
            {
                GovernorateStats = GovernorateStats,
                DirectorateStats = DirectorateStats,
                CityStats = CityStats
            };

            return View(vm);
        }


        /// <summary>
        /// Combines the four record sets over the same range and groups them together. Each count
        /// is a number of records, not of students: a student with records in two sets, or two
        /// records in one set, is counted once per record.
        /// </summary>
        public async Task<IActionResult> Genaral(DateTime? from, DateTime? to)
        {
            ViewBag.From = from;
            ViewBag.To = to;

            // Collects rows from all four queries; stays empty when either date is missing.
            var reportDatas = new List<Helpers.ReportData>();

            if (from != null && to != null)
            {

                // The queries run one after another on the shared context, each awaited before the
                // next starts, because a single EF Core context does not support concurrent
                // operations.
                var list2 = _context.Qalame.Where(a => a.QalameCourse.Date >= from && a.QalameCourse.Date <= to)
                     .Select(a => new ReportData
                     {
                         Governorate = a.Student.Governorate ?? "غير معلوم",
                         Directorate = a.Student.Directorate ?? "غير معلوم",
                         City = a.Student.City ?? "غير معلوم"
                     }); 

                // Appending keeps earlier rows, so labels appear in grouping order with Qalame
                // rows first, then Project, ContinueEducation and GoodWorkmanship.
                reportDatas.AddRange(await list2.ToListAsync());




                var list3 = _context.Project.Where(a => a.ProjectGroup.Date >= from && a.ProjectGroup.Date <= to)
                    .Select(a => new ReportData
                    {
                        Governorate = a.Student.Governorate ?? "غير معلوم",
                        Directorate = a.Student.Directorate ?? "غير معلوم",
                        City = a.Student.City ?? "غير معلوم"
                    });

                reportDatas.AddRange(await list3.ToListAsync());


                var list4 = _context.ContinueEducation.Where(a => a.ContinueEducationGroup.Date >= from && a.ContinueEducationGroup.Date <= to)
                    .Select(a => new ReportData
                    {
                        Governorate = a.Student.Governorate ?? "غير معلوم",
                        Directorate = a.Student.Directorate ?? "غير معلوم",
                        City = a.Student.City ?? "غير معلوم"
                    });

                reportDatas.AddRange(await list4.ToListAsync());



                // Last of the four sets; its filter uses the GoodWorkmanshipCourse date, as the
                // single-set action does.
                var list5 = _context.GoodWorkmanship.Where(a => a.GoodWorkmanshipCourse.Date >= from && a.GoodWorkmanshipCourse.Date <= to)
                   .Select(a => new ReportData
                   {
                       Governorate = a.Student.Governorate ?? "غير معلوم",
                       Directorate = a.Student.Directorate ?? "غير معلوم",
                       City = a.Student.City ?? "غير معلوم"
                   });

                reportDatas.AddRange(await list5.ToListAsync());
            }



            // بيانات لكل مستوى
            var GovernorateStats = reportDatas.GroupBy(a => a.Governorate)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();


            // Grouped over the combined rows. Example: one Qalame row and two Project rows from
            // the same directorate give that label a count of 3.
            var DirectorateStats = reportDatas.GroupBy(a => a.Directorate)
    .Select(g => new ChartData
    {
        Label = g.Key,
        Count = g.Count()
    }).ToList();


            var CityStats = reportDatas.GroupBy(a => a.City)
                .Select(g => new ChartData
                {
                    Label = g.Key,
                    Count = g.Count()
                }).ToList();

            // ربط بجميع البيانات
            var vm = new StatisticsViewModel
            {
                GovernorateStats = GovernorateStats,
                DirectorateStats = DirectorateStats,
                CityStats = CityStats
            };

            // Renders the Genaral view with the same model shape as the single-set actions, so the
            // same chart layout can display it.
            return View(vm);
        }


    }





}

/*
 * Writes a student dropdown into the page output: an antiforgery token, an empty option, one
 * option per entry in ViewBag.students, then a hidden program input. Each entry's Value holds an
 * id and a program joined by a pipe; the id becomes the option value and the program its
 * data-program attribute.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Razor;
using Microsoft.AspNetCore.Mvc.Razor.Internal;
using Microsoft.AspNetCore.Mvc.Rendering;
using misatix.Helpers;

namespace misatix.Pages.Home
{
    internal abstract partial class Views_Home_Index : RazorPage<IEnumerable<StudentProgramStatus>>
    {
        /// <summary>
        /// Set by Razor before rendering; used here for the antiforgery token.
        /// </summary>
        [RazorInject]
        public IHtmlHelper Html { get; set; }

        protected Task WriteStudentSelect()
        {
            WriteLiteral("\r\n                        ");
            Write(Html.AntiForgeryToken());
            WriteLiteral("\r\n\r\n                        <div class=\"row mb-3\">\r\n                            <div class=\"col-12 col-md-12\">\r\n                                <label class=\"form-label\">اسم الطالب</label>\r\n                                <select class=\"form-control select2\" name=\"id\" id=\"student-select\">\r\n                                    ");
            // Empty first option leaves no student preselected.
            WriteLiteral("<option></option>");
            WriteLiteral("\r\n");

            // The cast throws if ViewBag.students is null or not a List<SelectListItem>.
            foreach (var student in (List<SelectListItem>)ViewBag.students)
            {
                // For Value "7|A", id is "7" and program "A"; a Value without a pipe makes s[1]
                // throw IndexOutOfRangeException.
                string[] s = student.Value.Split('|');
                string id = s[0];
                string program = s[1];

                WriteLiteral("                                        ");
                WriteLiteral("<option value=\"");
                WriteLiteral(id);
                WriteLiteral("\" data-program=\"");
                Write(program);
                WriteLiteral("\">");
                Write(student.Text);
                WriteLiteral("</option>");
                WriteLiteral("\r\n");
            }

            // The hidden input is written empty; nothing here fills it.
            WriteLiteral("                                </select>\r\n                                <input type=\"hidden\" name=\"program\" id=\"program-input\" />\r\n                            </div>\r\n                        </div>\r\n                    ");
            // All output is written synchronously, so an already completed task is returned.
            return Task.CompletedTask;
        }
    }
}

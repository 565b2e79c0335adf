/*
 * Holds a governorate, directorate and city triple as plain strings.
 */
using misatix.Entities;

namespace misatix.Helpers
{
    public class ReportData
    {
        public string Governorate { get; set; }
        public string Directorate { get; set; }
        public string City { get; set; }
    }
}

/*
 * Parses text cells to integers: ParseNullableInt keeps failures as null and ParseIntOrZero turns
 * them into 0, so "abc", "12.5" or an overflowing value gives null versus 0.
 */
using OfficeOpenXml;

namespace misatix.Helpers
{
    public class ExcelHelper
    {
        // دالة الأرقام
        public static int? ParseNullableInt(string value)
        {
            if (int.TryParse(value, out int result))
                return result;
            return null;
        }

        // دالة الأرقام الصفرية
        public static int ParseIntOrZero(string value)
        {
            return int.TryParse(value, out int result) ? result : 0;
        }
    }
}

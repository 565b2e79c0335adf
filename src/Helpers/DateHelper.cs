/*
 * Converts text to a nullable DateTime, returning null for blank or unparsable input, with parsing
 * following the current culture.
 */
using Microsoft.AspNetCore.Http;
using OfficeOpenXml;
using System;

namespace misatix.Helpers
{
    public static class DateHelper
    {
        public static DateTime? TryParseDate(string input)
        {
            if (string.IsNullOrWhiteSpace(input)) return null;

            if (DateTime.TryParse(input, out DateTime result))
                return result;

            return null;
        }
    }
}

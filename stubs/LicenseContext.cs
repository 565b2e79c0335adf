// Stand-in: EPPlus 4.5.3.3 (LGPL) has no licence members; the controllers set these before opening
// a workbook. This only keeps the value: EPPlus 4 checks no licence.
namespace OfficeOpenXml
{
    public enum LicenseContext
    {
        NonCommercial,
        Commercial
    }

    public static class ExcelPackageLicense
    {
        private static LicenseContext? licenseContext;

        extension(ExcelPackage)
        {
            public static LicenseContext? LicenseContext
            {
                get => licenseContext;
                set => licenseContext = value;
            }
        }
    }
}

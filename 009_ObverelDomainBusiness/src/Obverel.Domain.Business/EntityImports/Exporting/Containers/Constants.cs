/*
 * Lookup tables for exports: a file extension per ExportType, and Excel number formats keyed by
 * CLR type name.
 */
using Obverel.Domain.Models.Export;

namespace Obverel.Domain.Business.EntityImports.Exporting.Containers
{
    public static class Constants
    {
        public static readonly IReadOnlyDictionary<ExportType, string> FileExtensionMappings = new Dictionary<ExportType, string>()
        {
            { ExportType.Excel2007, ".xlsx" },
            { ExportType.Html, ".html" },
            { ExportType.Csv, ".csv" },
        };

        /// <summary>
        /// Keys are Type.Name values matched case-insensitively; types not listed, such as Decimal
        /// or Boolean, get no number format and keep the default cell style.
        /// </summary>
        public static readonly IReadOnlyDictionary<string, string> ExcelNumberFormatMappings = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase)
        {
            { "DateTime", "yyyy-mm-ddThh:MM:ss" },
            { "Int16", "#" },
            { "Int32", "#" },
            { "Int64", "#" },
            { "Double", "0.00" },
            { "Single", "0.0" }
        };
    }
}

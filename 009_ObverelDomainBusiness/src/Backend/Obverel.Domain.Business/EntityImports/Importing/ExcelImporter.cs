/*
 * Reads a spreadsheet stream into a list of new T objects, one per data row that yields at least
 * one value. The signature check picks the workbook reader. The header row maps columns to T's
 * properties, matched by name or through the alias map. Data rows are chosen by GetValidDataRows,
 * which skips a marked reference block. Each cell is turned into its property's type by
 * GetCellValue. The whole list is built before returning, and the workbook is closed even when
 * parsing throws.
 */
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Reflection;
using Obverel.Domain.Business.EntityImports.Importing.Exceptions;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;
using Obverel.Domain.Models.Import;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Obverel.Domain.Business.EntityImports.Importing;

public class ExcelImporter : IFileImporter
{
    /// <summary>
    /// Result of the signature check; Unknown makes Import throw an InvalidFileFormat parse
    /// exception.
    /// </summary>
    private enum ExcelFormat
    {
        Xssf,
        Hssf,
        Unknown
    }

    /// <summary>
    /// Same as the two-argument overload with no aliases, so headers must match property names
    /// exactly, ignoring case.
    /// </summary>
    public IEnumerable<T> Import<T>(Stream fileStream) where T : new()
    {
        return Import<T>(fileStream, null);
    }

    /// <summary>
    /// The stream must be seekable and start at the workbook's first byte, because
    /// DetectExcelFormat reads the signature from the current position.
    /// </summary>
    public IEnumerable<T> Import<T>(Stream fileStream, IDictionary<string, string>? columnAliases) where T : new()
    {
        if (fileStream == null)
            throw new ArgumentNullException(nameof(fileStream));

        List<T> importedObjects = [];
        IWorkbook? workbook = null;

        try
        {
            var excelFormat = DetectExcelFormat(fileStream);

            switch (excelFormat)
            {
                case ExcelFormat.Xssf:
                    {
                        workbook = new XSSFWorkbook(fileStream);
                        break;
                    }
                case ExcelFormat.Hssf:
                    {
                        workbook = new HSSFWorkbook(fileStream);
                        break;
                    }
                default:
                    {
                        throw new ImportParseException(ImportParseErrorType.InvalidFileFormat, "Invalid file format.", null, null, null, null);
                    }
            }

            // A sheet named ExportedData wins; otherwise the first sheet is used, so a workbook
            // lacking that name still imports from sheet 0.
            var sheet = workbook.GetSheet("ExportedData") ?? workbook.GetSheetAt(0);

            if (sheet == null)
                return importedObjects;

            var headerRow = sheet.GetRow(0);

            if (headerRow == null)
                return importedObjects;

            var columnMappings = new Dictionary<int, PropertyInfo>();
            var properties = typeof(T).GetProperties();

            // Maps column index to property. A header cell matches a property name ignoring case,
            // and the alias map is tried only when no property has that name. Example: header
            // "Qty" with alias Qty→Quantity maps the column to Quantity.
            for (var j = 0; j < headerRow.LastCellNum; j++)
            {
                var cell = headerRow.GetCell(j);

                if (cell != null)
                {
                    var columnName = cell.StringCellValue.Trim();

                    var property = properties.FirstOrDefault(p =>
                        string.Equals(p.Name, columnName, StringComparison.OrdinalIgnoreCase));

                    if (property == null && columnAliases != null &&
                        columnAliases.TryGetValue(columnName, out var aliasedPropertyName))
                    {
                        property = properties.FirstOrDefault(p =>
                            string.Equals(p.Name, aliasedPropertyName, StringComparison.OrdinalIgnoreCase));
                    }

                    if (property != null)
                        columnMappings[j] = property;
                }
            }

            var optionalPropertyNames = new HashSet<string>(properties
                .Where(p => p.GetCustomAttribute<OptionalImportColumnAttribute>() != null)
                .Select(p => p.Name));

            // Every property that got no column and lacks OptionalImportColumnAttribute is
            // reported, joined with ", ", in the exception's column-name slot.
            var missingHeaders = properties
                .Where(property => !columnMappings.ContainsValue(property) &&
                                   !optionalPropertyNames.Contains(property.Name))
                .Select(property => property.Name)
                .ToList();

            if (missingHeaders.Count != 0)
                throw new ImportParseException(ImportParseErrorType.InvalidHeader, "Missing or invalid headers.", null, string.Join(", ", missingHeaders), null, null);

            // Row 0 is the header, so the returned indexes start at 1.
            var validRows = GetValidDataRows(sheet);

            foreach (var rowIndex in validRows)
            {
                var row = sheet.GetRow(rowIndex);

                if (row != null)
                {
                    var importedObject = new T();
                    var hasData = false;

                    // A cell that is absent, or that converts to null, leaves the property at
                    // whatever new T() gave it.
                    foreach (var (columnIndex, property) in columnMappings)
                    {
                        var cell = row.GetCell(columnIndex);

                        if (cell != null)
                        {
                            var value = GetCellValue(cell, property.PropertyType);

                            if (value != null)
                            {
                                property.SetValue(importedObject, value);
                                hasData = true;
                            }
                        }
                    }

                    // Rows where no mapped cell produced a value, such as blank spacer rows, are
                    // dropped rather than added as empty objects.
                    if (hasData)
                    {
                        importedObjects.Add(importedObject);
                    }
                }
            }
        }
        finally
        {
            // Runs on the early returns and on thrown parse exceptions too.
            workbook?.Close();
        }

        return importedObjects;
    }

    /// <summary>
    /// Returns the row indexes that hold data, leaving out rows from the reference-data start
    /// marker through its end marker. Example: with LastRowNum 20, start marker in row 10 and end
    /// marker in row 15, rows 1–9 and 16–20 are returned.
    /// </summary>
    private static List<int> GetValidDataRows(ISheet sheet)
    {
        var validRows = new List<int>();
        var rowsToScan = sheet.LastRowNum;
        int? refDataStartRow = null;
        int? refDataEndRow = null;

        for (var i = 1; i <= rowsToScan; i++)
        {
            var row = sheet.GetRow(i);

            if (row == null)
                continue;

            var firstCell = row.GetCell(0);

            // Markers are looked for only in column A, and only in cells of string type.
            if (firstCell is not { CellType: CellType.String })
                continue;

            var cellValue = firstCell.StringCellValue?.Trim();

            if (cellValue == null)
                continue;

            // A later start marker replaces an earlier one. The end marker stops the scan, so
            // markers after it are ignored.
            if (cellValue.StartsWith("=== REFERENCE DATA ==="))
            {
                refDataStartRow = i;
            }
            else if (cellValue.StartsWith("=== END REFERENCE DATA ==="))
            {
                refDataEndRow = i;
                break;
            }
        }

        // With no start marker, every row from 1 to LastRowNum counts as data.
        var dataStart = refDataStartRow ?? (sheet.LastRowNum + 1);
        for (var i = 1; i < dataStart; i++)
        {
            validRows.Add(i);
        }

        // Rows after the end marker are kept as data only when the marker is not the sheet's last
        // row.
        if (refDataEndRow.HasValue && refDataEndRow.Value < rowsToScan)
        {
            for (var i = refDataEndRow.Value + 1; i <= sheet.LastRowNum; i++)
            {
                validRows.Add(i);
            }
        }

        return validRows;
    }

    /// <summary>
    /// Converts one cell to a value for targetType, or null when it can't. cellType overrides the
    /// cell's own type, which lets a formula cell be read by its cached result type. Any exception
    /// thrown during conversion also yields null.
    /// </summary>
    private static object? GetCellValue(ICell? cell, Type targetType, CellType? cellType = null)
    {
        if (cell == null)
            return null;

        try
        {
            switch (cellType ?? cell.CellType)
            {
                case CellType.Numeric:
                    {
                        // Date-formatted numbers become DateTime for date targets. For any other
                        // target they become the date's current-culture string.
                        if (DateUtil.IsCellDateFormatted(cell))
                        {
                            if (targetType == typeof(DateTime) || targetType == typeof(DateTime?))
                                return cell.DateCellValue;

                            return cell.DateCellValue.ToString();
                        }

                        // The casts truncate toward zero, so 3.7 becomes 3 for int and long
                        // targets.
                        if (targetType == typeof(int) || targetType == typeof(int?))
                            return (int)cell.NumericCellValue;

                        if (targetType == typeof(double) || targetType == typeof(double?))
                            return cell.NumericCellValue;

                        if (targetType == typeof(decimal) || targetType == typeof(decimal?))
                            return (decimal)cell.NumericCellValue;

                        if (targetType == typeof(long) || targetType == typeof(long?))
                            return (long)cell.NumericCellValue;

                        if (targetType == typeof(bool) || targetType == typeof(bool?))
                            return cell.NumericCellValue != 0;

                        // For other targets, such as string, the number is written with the
                        // invariant culture, so 1.5 becomes "1.5" whatever the locale.
                        return cell.NumericCellValue.ToString(CultureInfo.InvariantCulture);
                    }
                case CellType.String:
                    {
                        if (targetType == typeof(DateTime) || targetType == typeof(DateTime?))
                        {
                            if (DateTime.TryParse(cell.StringCellValue, out var dateValue))
                                return dateValue;

                            return null;
                        }

                        if (targetType == typeof(Guid) || targetType == typeof(Guid?))
                        {
                            if (Guid.TryParse(cell.StringCellValue, out var guidValue))
                                return guidValue;

                            return null;
                        }

                        if (targetType == typeof(int) || targetType == typeof(int?))
                        {
                            var stringValue = cell.StringCellValue.Trim();

                            // Accepts "id - label" values, so "12 - Widget" yields 12. Text
                            // without the separator, or whose first part isn't a number, falls
                            // through to a plain int parse.
                            if (stringValue.Contains(" - "))
                            {
                                var parts = stringValue.Split(new[] { " - " }, StringSplitOptions.RemoveEmptyEntries);

                                if (parts.Length > 0 && int.TryParse(parts[0].Trim(), out var parsedId))
                                    return parsedId;
                            }

                            if (int.TryParse(stringValue, out var intValue))
                                return intValue;

                            return null;
                        }

                        // Enum names match ignoring case. A name that isn't defined gives null
                        // instead of an exception.
                        if (targetType.IsEnum)
                        {
                            try
                            {
                                return Enum.Parse(targetType, cell.StringCellValue, true);
                            }
                            catch (ArgumentException)
                            {
                                return null;
                            }
                        }
                        
                        if (targetType == typeof(decimal) || targetType == typeof(decimal?))
                            return decimal.TryParse(cell.StringCellValue.Trim(), out var decimalValue) ? (object?)decimalValue : null;

                        if (targetType == typeof(double) || targetType == typeof(double?))
                            return double.TryParse(cell.StringCellValue.Trim(), out var doubleValue) ? (object?)doubleValue : null;

                        if (targetType == typeof(long) || targetType == typeof(long?))
                            return long.TryParse(cell.StringCellValue.Trim(), out var longValue) ? (object?)longValue : null;

                        if (targetType == typeof(bool) || targetType == typeof(bool?))
                            return bool.TryParse(cell.StringCellValue.Trim(), out var boolValue) ? (object?)boolValue : null;

                        // Any other target type, string included, gets the raw cell text without
                        // trimming.
                        return cell.StringCellValue;
                    }
                case CellType.Boolean:
                    {
                        if (targetType == typeof(bool) || targetType == typeof(bool?))
                            return cell.BooleanCellValue;
                        
                        return cell.BooleanCellValue.ToString();
                    }
                // Only numeric, string and boolean cached results are converted, by recursing with
                // that type. Other cached results reach the final return null.
                case CellType.Formula:
                    {
                        if (cell.CachedFormulaResultType == CellType.Numeric ||
                            cell.CachedFormulaResultType == CellType.String ||
                            cell.CachedFormulaResultType == CellType.Boolean)
                        {
                            return GetCellValue(cell, targetType, cell.CachedFormulaResultType);
                        }
                        break;
                    }
                default:
                    return null;
            }
        }
        catch (Exception)
        {
            return null;
        }

        return null;
    }

    /// <summary>
    /// Reads four bytes to pick the reader, then puts the position back so the workbook constructor
    /// reads from the start. A stream that can't seek is rejected up front.
    /// </summary>
    private static ExcelFormat DetectExcelFormat(Stream stream)
    {
        if (!stream.CanSeek)
            throw new InvalidOperationException("Stream must be seekable.");

        // Save the original position to restore later
        var originalPosition = stream.Position;

        // Read the first 4 bytes (the signature)
        var signature = new byte[4];

        stream.Read(signature, 0, 4);

        stream.Position = originalPosition;

        // The first signature selects the XSSF reader and the second selects HSSF. Any other bytes
        // give Unknown.
        if (signature[0] == 0x50 && signature[1] == 0x4B && signature[2] == 0x03 && signature[3] == 0x04)
        {
            return ExcelFormat.Xssf;
        }

        return (signature[0] == 0xD0 && signature[1] == 0xCF && signature[2] == 0x11 && signature[3] == 0xE0) ? ExcelFormat.Hssf : ExcelFormat.Unknown;
    }
}

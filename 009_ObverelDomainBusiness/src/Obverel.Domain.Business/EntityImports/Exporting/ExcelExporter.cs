/*
 * Builds .xlsx workbooks in memory with NPOI and returns their bytes. GetExportFileContents writes
 * a bold header row from TData's public properties and one row per item beneath it.
 * GetExportFileContentsForImport produces an empty template instead: an optional INSTRUCTIONS
 * sheet first, headers from column definitions or TData, and dropdown validation drawn from
 * reference data. Both paths end in SetColumnSizing, which freezes the header row and clamps
 * widths. Number formats go through a per-workbook style cache, so cells of the same type share
 * one style object.
 */
using System.Collections.Immutable;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using Obverel.Domain.Business.EntityImports.Exporting.Containers;
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.EntityImports.Exporting.Models;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Obverel.Domain.Business.EntityImports.Exporting
{
    public class ExcelExporter : IExcelExporter
    {
        /// <summary>
        /// Weakly keyed by workbook, so entries vanish along with the workbook; inside, one
        /// ICellStyle per format string keeps each new cell from adding its own style to the
        /// workbook.
        /// </summary>
        private static readonly ConditionalWeakTable<XSSFWorkbook, Dictionary<string, ICellStyle>> CellStyleCache = new();
        /// <summary>
        /// Header order and data column order both come from typeof(TData).GetProperties(), so the
        /// two calls must return properties in the same order for values to sit under their
        /// headers.
        /// </summary>
        public byte[] GetExportFileContents<TData>(IEnumerable<TData> data, bool includeAutoFilter = true)
        {
            // Create workbook
            using (var workbook = new XSSFWorkbook())
            using (var stream = new MemoryStream())
            {
                var workSheet = CreateWorksheet(workbook);

                // Set column headers from the data type property names
                SetColumnHeaderRow(workbook, workSheet, typeof(TData).GetProperties().Select(p => p.Name));

                // Set cell values
                var dataSet = data?.ToList() ?? [];
                // A null or empty sequence still yields a workbook with only the header row.
                if (dataSet.Count > 0)
                {
                    SetDataRows(workbook, workSheet, dataSet);
                }

                // Set column sizing and auto-filter
                var properties = typeof(TData).GetProperties();
                SetColumnSizing(workSheet, properties.Length, includeAutoFilter);

                workbook.Write(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Sheets are added in order: INSTRUCTIONS (when any rows are given), ExportedData, then
        /// the hidden ValidationData sheet if dropdowns are requested, so index 0 is the
        /// instruction sheet only when instructions were written.
        /// </summary>
        public byte[] GetExportFileContentsForImport<TData>(
            IEnumerable<InstructionRow> instructions, 
            IEnumerable<ReferenceDataColumn> referenceDataColumns,
            string? backgroundColorHex = null,
            IEnumerable<ColumnDefinition>? columns = null)
        {
            using (var workbook = new XSSFWorkbook())
            using (var stream = new MemoryStream())
            {
                var instructionList = instructions?.ToList() ?? [];
                var hasInstructions = instructionList.Count > 0;

                if (hasInstructions)
                {
                    // Create the instructions sheet first, then the data sheet
                    WriteInstructionsSheet(workbook, instructionList, backgroundColorHex);
                }
                
                // Set up the actual data sheet
                var dataSheet = CreateWorksheet(workbook);

                var columnList = columns?.ToList();
                // Explicit column definitions win over reflection; a null or empty list falls back
                // to TData's properties below.
                if (columnList != null && columnList.Count > 0)
                {
                    // Build headers from the explicit column definitions
                    SetColumnHeaderRow(workbook, dataSheet, columnList.Select(c => c.DisplayName));

                    var referenceColumns = referenceDataColumns?.ToList() ?? [];
                    if (referenceColumns.Count > 0)
                    {
                        // Reference columns are located by PropertyName against the definitions,
                        // not by DisplayName; FindIndex returns the first match or -1, and -1
                        // makes that dropdown be skipped.
                        AddDropdownsForReferenceData(
                            workbook,
                            dataSheet,
                            referenceColumns,
                            (name) => columnList.FindIndex(c => c.PropertyName == name));
                    }

                    // Templates get no auto-filter, only the frozen header and the width limits.
                    SetColumnSizing(dataSheet, columnList.Count, false);
                }
                else
                {
                    // Fall back to TData reflection
                    SetColumnHeaderRow(workbook, dataSheet, typeof(TData).GetProperties().Select(p => p.Name));
                    var properties = typeof(TData).GetProperties();

                    var referenceColumns = referenceDataColumns?.ToList() ?? [];
                    if (referenceColumns.Count > 0)
                    {
                        AddDropdownsForReferenceData(
                            workbook,
                            dataSheet,
                            referenceColumns,
                            (name) => Array.FindIndex(properties, p => p.Name == name));
                    }

                    SetColumnSizing(dataSheet, properties.Length, false);
                }

                // Make the instructions sheet the active sheet
                if (hasInstructions)
                {
                    // Makes the workbook open on the instruction sheet and not the data sheet.
                    workbook.SetActiveSheet(0);
                }

                workbook.Write(stream, false);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Writes one row per instruction into column 0 of a new INSTRUCTIONS sheet; header rows
        /// get the fill color and contrasting text.
        /// </summary>
        private static void WriteInstructionsSheet(XSSFWorkbook workbook, IEnumerable<InstructionRow> instructions, string? backgroundColorHex = null)
        {
            var sheet = workbook.CreateSheet("INSTRUCTIONS");
            // Used when the hex string is missing or malformed; its luminance of about 89.7 makes
            // header text white.
            var bgColor = ParseHexColor(backgroundColorHex) ?? [0, 128, 128]; // Default to teal
            int rowIndex = 0;
            foreach (var instruction in instructions)
            {
                var cell = sheet.CreateRow(rowIndex++).CreateCell(0);
                SetInstructionCellValue(workbook, instruction, cell, instruction.HasBackground, bgColor);
                if (instruction.HasBackground)
                {
                    ApplyInstructionBackground(workbook, cell, bgColor);
                }
            }
            // Auto-sizing measures text through SixLabors.Fonts; if that measurement fails, the
            // exception is swallowed and the width check below still applies.
            try { sheet.AutoSizeColumn(0); }
            catch (SixLabors.Fonts.FontException) { }
            // Widths are in 1/256 of a character; this column is widened to at least 15000 but,
            // unlike data columns, never capped.
            if (sheet.GetColumnWidth(0) < 15000)
            {
                sheet.SetColumnWidth(0, 15000);
            }
        }

        /// <summary>Apply a colored cell background for an instruction header row.</summary>
        private static void ApplyInstructionBackground(XSSFWorkbook workbook, ICell cell, byte[] bgColor)
        {
            // A new style is created for each header row; these are not drawn from the style
            // cache.
            var cellStyle = workbook.CreateCellStyle();
            cellStyle.FillPattern = FillPattern.SolidForeground;
            ((XSSFCellStyle)cellStyle).SetFillForegroundColor(new XSSFColor(bgColor));
            cell.CellStyle = cellStyle;
        }

        /// <summary>Parse a hex color string like "3C5531" into RGB byte array.</summary>
        private static byte[]? ParseHexColor(string? hex)
        {
            // Accepts an optional leading '#', then exactly six hex digits; "#3C5531" gives
            // {60,85,49}, while "FFF" or a non-hex digit gives null.
            if (string.IsNullOrWhiteSpace(hex)) return null;
            hex = hex.TrimStart('#');
            if (hex.Length != 6) return null;
            return byte.TryParse(hex.AsSpan(0, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte r)
                && byte.TryParse(hex.AsSpan(2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte g)
                && byte.TryParse(hex.AsSpan(4, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out byte b)
                ? new byte[] { r, g, b }
                : null;
        }

        /// <summary>
        /// Set cell value, applying text color based on background context.
        /// Header rows: black or white text depending on the background brightness.
        /// Regular instructions: red text if segment is marked red, otherwise no color.
        /// </summary>
        private static void SetInstructionCellValue(XSSFWorkbook workbook, InstructionRow instructionRow, ICell cell,
            bool hasBackground = false, byte[]? bgColor = null)
        {
            // Builds one rich-text value from the segments, each with its own new font that copies
            // the workbook's first font name, so all segments share a typeface.
            var rich = new NPOI.XSSF.UserModel.XSSFRichTextString();
            foreach (var segment in instructionRow.Segments)
            {
                var font = (NPOI.XSSF.UserModel.XSSFFont)workbook.CreateFont();
                font.FontName = ((NPOI.XSSF.UserModel.XSSFFont)workbook.GetFontAt(0)).FontName;
                if (segment.IsBold) font.IsBold = true;
                // On background rows the contrast color overrides IsRed, so segments are red only
                // on plain rows; e.g. background {60,85,49} has luminance about 73.4, giving white
                // text.
                if (hasBackground && bgColor != null)
                {
                    // Header rows: dark text on light headers, white text on dark headers
                    var textColor = IsLightColor(bgColor) ? new byte[] { 0, 0, 0 } : new byte[] { 255, 255, 255 };
                    font.SetColor(new XSSFColor(textColor));
                }
                else if (segment.IsRed)
                {
                    font.SetColor(new XSSFColor(new byte[] { 255, 0, 0 }));
                }
                rich.Append(segment.Text, font);
            }
            cell.SetCellValue(rich);
        }

        /// <summary>
        /// Adds list validation to rows 1–200 (zero-based, below the header) of each reference
        /// column found by getColumnIndex, choosing between an inline list and a range on a hidden
        /// sheet by the list's length.
        /// </summary>
        private static void AddDropdownsForReferenceData(
            XSSFWorkbook workbook,
            ISheet mainSheet,
            IEnumerable<ReferenceDataColumn> referenceDataColumns,
            Func<string, int> getColumnIndex)
        {
            // The ValidationData sheet below is created and hidden on every call, even if no
            // column ends up needing it.
            var helper = mainSheet.GetDataValidationHelper();
            // Create the hidden sheet for validation source data
            var validationSheet = workbook.CreateSheet("ValidationData");
            int validationCol = 0;

            // Hide the validation sheet
            workbook.SetSheetHidden(workbook.GetSheetIndex("ValidationData"), SheetState.Hidden);

            foreach (var refCol in referenceDataColumns)
            {
                int colIndex = getColumnIndex(refCol.PropertyName);
                // Columns with no matching header are skipped.
                if (colIndex == -1) continue;

                // Any failure while building one column's validation is swallowed, leaving that
                // column without a dropdown while the others continue.
                try
                {
                    var values = refCol.Values?.ToArray() ?? [];
                    // Length as Excel sees the inline list: all values plus one comma between each
                    // pair; e.g. "Open" and "Closed" give 4 + 6 + 1 = 11, well under the 255
                    // limit.
                    var totalLength = values.Sum(v => v.Length) + Math.Max(0, values.Length - 1);

                    // If the combined length exceeds 255 characters, Excel will reject the explicit list.
                    // We must use the hidden sheet approach.
                    if (totalLength > 255)
                    {
                        // Write values to a column in the hidden sheet
                        for (int i = 0; i < values.Length; i++)
                        {
                            // Reuses rows already made for earlier long lists, since each list
                            // occupies its own column of the same rows.
                            var row = validationSheet.GetRow(i) ?? validationSheet.CreateRow(i);
                            row.CreateCell(validationCol).SetCellValue(values[i]);
                        }

                        // Create a named range for the column in the hidden sheet
                        var namedRangeName = $"ValidationList_{validationCol}";
                        var name = workbook.CreateName();
                        name.NameName = namedRangeName;
                        // Absolute reference to rows 1..n of this list's column; e.g.
                        // validationCol 0 with 40 values gives ValidationData!$A$1:$A$40.
                        name.RefersToFormula = $"ValidationData!${GetColumnName(validationCol)}$1:${GetColumnName(validationCol)}${values.Length}";

                        // Create validation that references the named range
                        var refConstraint = helper.CreateFormulaListConstraint(namedRangeName);
                        var addressList = new NPOI.SS.Util.CellRangeAddressList(1, 200, colIndex, colIndex);
                        var validation = helper.CreateValidation(refConstraint, addressList);
                        // With the error box off, Excel accepts typed values outside the list;
                        // blanks are allowed too.
                        validation.ShowPromptBox = false;
                        validation.ShowErrorBox = false;
                        validation.EmptyCellAllowed = true;
                        mainSheet.AddValidationData(validation);

                        // Only hidden-sheet lists advance the column, so each long list gets its
                        // own column and named range.
                        validationCol++;
                    }
                    else
                    {
                        // Under 255 chars, explicit list is safe
                        var explicitConstraint = helper.CreateExplicitListConstraint(values);
                        var addressList = new NPOI.SS.Util.CellRangeAddressList(1, 200, colIndex, colIndex);
                        var validation = helper.CreateValidation(explicitConstraint, addressList);
                        validation.ShowPromptBox = false;
                        validation.ShowErrorBox = false;
                        validation.EmptyCellAllowed = true;
                        mainSheet.AddValidationData(validation);
                    }
                }
                catch (Exception)
                {
                    // ignore
                }
            }
        }

        /// <summary>Convert a zero-based column index to Excel column letter (0 → A, 25 → Z, 26 → AA, etc.).</summary>
        private static string GetColumnName(int columnIndex)
        {
            // Bijective base 26: subtracting 1 before each modulo makes digits run A–Z with no
            // zero; e.g. index 27 → dividend 28 → 'B', then dividend 1 → 'A', giving "AB".
            int dividend = columnIndex + 1;
            string columnName = string.Empty;
            while (dividend > 0)
            {
                int modulo = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + modulo) + columnName;
                dividend = (dividend - modulo) / 26;
            }
            return columnName;
        }

        #region Private Methods

        /// <summary>
        /// Applies the optional auto-filter over header cells 0..columnCount-1, freezes the first
        /// row, then auto-sizes each column and clamps it to 2000–15000 (1/256-character units).
        /// </summary>
        private static void SetColumnSizing(ISheet workSheet, int columnCount, bool includeAutoFilter = true)
        {
            if (includeAutoFilter)
            {
                workSheet.SetAutoFilter(new NPOI.SS.Util.CellRangeAddress(0, 0, 0, columnCount - 1));
            }

            // Freeze top row
            workSheet.CreateFreezePane(0, 1);

#pragma warning disable CA1416 // Validate platform compatibility
            for (int i = 0; i < columnCount; i++)
            {
                try
                {
                    // Sizing failures are ignored; the clamp below then works from the column's
                    // current width.
                    workSheet.AutoSizeColumn(i);
                }
                catch (Exception)
                {
                    // ignore
                }

                // Set minimum and maximum column widths
                if (workSheet.GetColumnWidth(i) < 2000)
                {
                    workSheet.SetColumnWidth(i, 2000);
                }

                if (workSheet.GetColumnWidth(i) > 15000)
                {
                    workSheet.SetColumnWidth(i, 15000);
                }
            }
#pragma warning restore CA1416
        }

        /// <summary>
        /// Writes data from row 1 down, one cell per property at the same index as its header;
        /// Nullable&lt;T&gt; is unwrapped so int? is styled and converted like int.
        /// </summary>
        private static void SetDataRows<TData>(XSSFWorkbook workbook, ISheet worksheet, IEnumerable<TData> data)
        {
            var properties = typeof(TData).GetProperties();
            var results = properties.Select((c, i) => (type: Nullable.GetUnderlyingType(c.PropertyType) ?? c.PropertyType, name: c.Name, index: i));

            int row = 1;
            foreach (var dataRow in data)
            {
                var workSheetRow = worksheet.CreateRow(row++);
                foreach (var property in results)
                {
                    var cell = workSheetRow.CreateCell(property.index);
                    var columnValue = typeof(TData).GetProperty(property.name)?.GetValue(dataRow, null);
                    // Null values leave the created cell blank and unstyled.
                    if (columnValue != null)
                    {
                        SetCellStyle(workbook, cell, property.type);
                        SetCellValue(property.type, columnValue, cell);
                    }
                }
            }
        }

        /// <summary>
        /// Integer and floating types go through ToString and double.TryParse, both in the current
        /// culture, so e.g. 12.5m becomes the number 12.5, with decimal digits beyond double
        /// precision rounded. Dates round-trip through the invariant culture and booleans through
        /// bool.TryParse; anything else, or a failed parse, falls through to the text form.
        /// </summary>
        private static void SetCellValue(Type columnType, object columnValue, ICell cell)
        {
            if (IsNumericType(columnType) || IsDecimalType(columnType))
            {
                if (double.TryParse(columnValue.ToString(), out double result))
                {
                    cell.SetCellValue(result);
                    return;
                }
            }
            else if (IsDateTimeType(columnType))
            {
                if (DateTime.TryParse(Convert.ToString(columnValue, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime resultDateTime))
                {
                    cell.SetCellValue(resultDateTime);
                    return;
                }
            }
            else if (IsBooleanType(columnType))
            {
                if (bool.TryParse(columnValue.ToString(), out bool resultBoolean))
                {
                    cell.SetCellValue(resultBoolean);
                    return;
                }
            }

            cell.SetCellValue(columnValue.ToString());
        }

        private static void SetCellStyle(XSSFWorkbook workbook, ICell cell, Type columnType)
        {
            // Looks up by the type's short name, so Int32 finds "#" while Decimal, UInt32 and
            // String find nothing and return early with the default style.
            var numberFormat = GetColumnFormat(columnType.Name);

            if (string.IsNullOrEmpty(numberFormat))
            {
                return;
            }

            // One style per format per workbook: the first cell of a format creates and caches it,
            // and later cells reuse it.
            var styles = CellStyleCache.GetOrCreateValue(workbook);
            if (!styles.TryGetValue(numberFormat, out var cellStyle))
            {
                cellStyle = workbook.CreateCellStyle();
                var dataFormat = workbook.CreateDataFormat();
                cellStyle.DataFormat = dataFormat.GetFormat(numberFormat);
                styles[numberFormat] = cellStyle;
            }
            cell.CellStyle = cellStyle;
        }

        /// <summary>
        /// Writes row 0 with one shared bold font, though each header cell gets its own new style.
        /// </summary>
        private static void SetColumnHeaderRow(XSSFWorkbook workbook, ISheet sheet, IEnumerable<string> columnNames)
        {
            var font = workbook.CreateFont();
            font.IsBold = true;
            var headerRow = sheet.CreateRow(0);
            foreach (var (name, i) in columnNames.Select((name, i) => (name, i)))
            {
                var headerCell = headerRow.CreateCell(i);
                headerCell.SetCellValue(name);
                headerCell.CellStyle = workbook.CreateCellStyle();
                headerCell.CellStyle.SetFont(font);
            }
        }

        private static string GetColumnFormat(string dataTypeName)
        {
            // An empty string means no mapping; SetCellStyle then leaves the style alone.
            return Constants.ExcelNumberFormatMappings.TryGetValue(dataTypeName, out string? format) ? format : string.Empty;
        }

        private static ISheet CreateWorksheet(XSSFWorkbook package)
        {
            // Each call adds a sheet with this fixed name, so it is called once per workbook.
            return package.CreateSheet("ExportedData");
        }

        private static bool IsNumericType(Type type)
        {
            // Integer type codes only; Byte and SByte are not listed, so SetCellValue writes them
            // as text.
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Int16:
                case TypeCode.Int32:
                case TypeCode.Int64:
                case TypeCode.UInt16:
                case TypeCode.UInt32:
                case TypeCode.UInt64:
                    return true;
                default:
                    return false;
            }
        }

        private static bool IsDecimalType(Type type)
        {
            switch (Type.GetTypeCode(type))
            {
                case TypeCode.Single:
                case TypeCode.Decimal:
                case TypeCode.Double:
                    return true;
                default:
                    return false;
            }
        }

        private static bool IsDateTimeType(Type type)
        {
            return Type.GetTypeCode(type) == TypeCode.DateTime;
        }

        private static bool IsBooleanType(Type type)
        {
            return Type.GetTypeCode(type) == TypeCode.Boolean;
        }

        /// <summary>Determine brightness using perceived luminance formula. Returns true if rgb is a light color.</summary>
        private static bool IsLightColor(byte[] rgb)
        {
            // Perceived luminance: 0.299*R + 0.587*G + 0.114*B
            double luminance = 0.299 * rgb[0] + 0.587 * rgb[1] + 0.114 * rgb[2];
            // Expects at least three bytes in R, G, B order; the threshold is half the 0–255
            // range, so white at 255 counts as light and teal at about 89.7 as dark.
            return luminance > 128;
        }

        #endregion
    }
}

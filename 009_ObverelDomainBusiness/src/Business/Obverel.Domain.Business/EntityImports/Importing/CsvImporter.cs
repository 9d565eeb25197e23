using System.Data;
using System.Data.Common;
using System.Dynamic;
using System.Globalization;
using System.IO;
using System.Reflection;

using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.Configuration.Attributes;
using CsvHelper.TypeConversion;

using Obverel.Domain.Models.Import;
using Obverel.Domain.Business.EntityImports.Importing.Exceptions;
using Obverel.Domain.Business.EntityImports.Importing.Interfaces;

namespace Obverel.Domain.Business.EntityImports.Importing
{
    public class CsvImporter : IFileImporter
    {

        public IEnumerable<T> Import<T>(Stream fileStream) where T : new()
        {
            return Import<T>(fileStream, columnAliases: null);
        }

        /// <summary>
        /// Imports and parses the given CSV stream and returns the resulting records.
        /// </summary>
        /// <typeparam name="T">The type of the records.</typeparam>
        /// <param name="fileStream">The input stream.</param>
        /// <param name="columnAliases">Optional dictionary of column name aliases to map CSV headers to property names.</param>
        /// <returns>The resulting records.</returns>
        public IEnumerable<T> Import<T>(Stream fileStream, IDictionary<string, string>? columnAliases) where T : new()
        {
            // Filter out instruction and reference data sections before parsing
            var csvContent = FilterOutNonDataSections(fileStream);

            // Apply column aliases if provided
            if (columnAliases is not null && columnAliases.Count > 0)
            {
                csvContent = RewriteHeaderAliases(csvContent, columnAliases);
            }

            using var reader = new StringReader(csvContent);
            using var csv = new CsvReader(reader, _csvConfiguration);
            csv.Context.TypeConverterCache.AddConverter<bool>(new EmptyBooleanConverter());
            // The converter cache looks types up exactly, so int and int? each need their own
            // registration.
            csv.Context.TypeConverterCache.AddConverter<int>(new ReferenceIntegerConverter());
            csv.Context.TypeConverterCache.AddConverter<int?>(new ReferenceNullableIntegerConverter());

            // The class map must be registered before GetRecords is called.
            ConfigurePropertyMappings<T>(csv);

            try
            {
                // GetRecords is lazy, so ToList forces every row to be read here, while the
                // readers are still open and inside the catch blocks below.
                return csv.GetRecords<T>().ToList();
            }
            catch (TypeConverterException typeException)
            {
                // RawRow and RawRecord refer to the filtered text, after section, blank and
                // comma-only lines are removed, so the row number can differ from the line in the
                // uploaded file.
                throw new ImportParseException(
                    errorType: ImportParseErrorType.InvalidData,
                    message: typeException.Message,
                    value: typeException.Text,
                    columnName: typeException.MemberMapData.Member?.Name,
                    row: typeException.Context?.Parser?.RawRow,
                    rawRecord: typeException.Context?.Parser?.RawRecord
                );
            }
            catch (HeaderValidationException ex)
            {
                throw new ImportParseException(
                    errorType: ImportParseErrorType.InvalidHeader,
                    message: ex.Message,
                    value: null,
                    columnName: string.Join(", ", ex.InvalidHeaders.SelectMany(x => x.Names).ToList()),
                    row: null,
                    rawRecord: ex.Context?.Parser?.RawRecord
                );
            }
            catch (CsvHelperException ex)
            {
                // TypeConverterException and HeaderValidationException both derive from
                // CsvHelperException, so their handlers must stay above this one or they are never
                // reached.
                throw new InvalidOperationException("Error reading CSV data", ex);
            }
            catch (Exception ex)
            {
                // Wrap non CsvHelperExceptions in a more specific exception
                throw new InvalidOperationException("An unexpected error occurred while importing CSV data", ex);
            }
        }

        /// <summary>
        /// Configures property mappings for CSV import, allowing optional columns
        /// and dynamically using custom default properties if they exist.
        /// </summary>
        /// <typeparam name="T">The type of the entity being imported.</typeparam>
        /// <param name="csv">The CSV reader instance.</param>
        private static void ConfigurePropertyMappings<T>(CsvReader csv) where T : new()
        {
            // Create an instance of the import model to extract default values
            var entityWithDefaults = new T();

            var classMap = new DefaultClassMap<T>();
            classMap.AutoMap(_csvConfiguration);

            // Process each property mapping to check for the custom OptionalImportColumnAttribute
            foreach (var memberMap in classMap.MemberMaps)
            {
                var property = memberMap.Data.Member as PropertyInfo;
                var optionalAttribute = property?.GetCustomAttribute<OptionalImportColumnAttribute>();

                // If the optional attribute is present, mark the member as optional
                if (optionalAttribute is not null)
                {
                    // An optional member whose column is missing does not raise
                    // HeaderValidationException.
                    memberMap.Optional();
                }

                if (property is not null)
                {
                    // Get the property value from the defaults instance
                    var defaultPropertyValue = property.GetValue(entityWithDefaults);

                    // If a default value is provided, assign it as the default
                    if (defaultPropertyValue is not null)
                    {
                        // A value-type property always yields a non-null boxed value (for example
                        // 0 or false), so only reference-type properties left null on a new T()
                        // get no default. The converters below return this default for blank cells
                        // through IsDefaultSet.
                        memberMap.Default(defaultPropertyValue);
                    }
                }
            }

            csv.Context.RegisterClassMap(classMap);
        }

        /// <summary>
        /// Preprocesses CSV content by rewriting header aliases with their canonical property names.
        /// Replaces each alias found in the first row (header).
        /// </summary>
        /// <param name="csvContent">The raw CSV content as a string.</param>
        /// <param name="columnAliases">Dictionary mapping alias header names to canonical property names.</param>
        /// <returns>The CSV content with rewritten headers.</returns>
        private static string RewriteHeaderAliases(
            string csvContent,
            IDictionary<string, string> columnAliases)
        {
            var lines = csvContent.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
            if (lines.Length == 0) return csvContent;

            var headerLine = lines[0];

            // Replace each alias with its canonical property name
            headerLine = string.Join(",", headerLine.Split(',').Select(field =>
                columnAliases.TryGetValue(field.Trim().Trim('"'), out var canonical) ? canonical : field));

            // Reconstruct CSV with modified header
            lines[0] = headerLine;
            // Line endings are normalised to Environment.NewLine. Lines after the header are
            // rejoined without change.
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>
        /// Filters out instruction and reference data sections from the CSV stream.
        /// These sections are metadata added for user clarity and should not be processed during import.
        /// IMPORTANT: Only fully validates/parses the actual data lines to preserve full type conversion and trim functionality.
        /// Comment lines inside protected sections are removed, while data lines are passed through unchanged.
        /// </summary>
        /// <param name="fileStream">The input stream.</param>
        /// <returns>The filtered CSV content string.</returns>
        private static string FilterOutNonDataSections(Stream fileStream)
        {
            // Disposing the StreamReader also closes the caller's stream.
            using var reader = new StreamReader(fileStream);
            var allLines = new List<string>();

            // Read all lines at once
            while (reader.ReadLine() is string line)
            {
                // The whole file is held in memory because section markers can only be matched
                // after all lines are known.
                allLines.Add(line);
            }

            var linesToExclude = new HashSet<int>();

            // Mark comment lines inside INSTRUCTIONS sections as excluded
            MarkSectionForExclusion(allLines, "=== INSTRUCTIONS ===", "=== END INSTRUCTIONS ===", linesToExclude);

            // Mark comment lines inside REFERENCE DATA sections as excluded
            MarkSectionForExclusion(allLines, "=== REFERENCE DATA ===", "=== END REFERENCE DATA ===", linesToExclude);

            // Filter out empty lines and excluded comment lines - keep actual data lines for CsvHelper to parse with full type conversion
            var filteredLines = allLines.Where((line, index) =>
                    !linesToExclude.Contains(index) && IsValidCsvDataLine(line))
                .ToList();

            // Pass all lines through untouched to CsvHelper for full-fidelity parsing
            return string.Join(Environment.NewLine, filteredLines);
        }

        /// <summary>
        /// Marks lines within a section (including the markers) to be excluded from processing.
        /// </summary>
        /// <param name="allLines">All lines from the file.</param>
        /// <param name="startMarker">The starting marker for the section.</param>
        /// <param name="endMarker">The ending marker for the section.</param>
        /// <param name="linesToExclude">HashSet to collect indices of lines to exclude.</param>
        private static void MarkSectionForExclusion(List<string> allLines, string startMarker, string endMarker, HashSet<int> linesToExclude)
        {
            int sectionStart = -1;
            int sectionEnd = -1;

            for (int i = 0; i < allLines.Count; i++)
            {
                // Markers only need to begin the line, so a spreadsheet export like "===
                // INSTRUCTIONS ===,," still matches. A later start marker replaces an earlier one,
                // and the first end marker stops the scan, so only one section per marker pair is
                // removed.
                if (allLines[i].StartsWith(startMarker))
                {
                    sectionStart = i;
                }
                else if (allLines[i].StartsWith(endMarker))
                {
                    sectionEnd = i;
                    break;
                }
            }

            // Only mark lines if we found the section
            if (sectionStart >= 0)
            {
                // With no end marker, everything from the start marker to the end of the file is
                // dropped. An end marker seen before any start marker stops the scan with nothing
                // excluded.
                var exclusionEnd = sectionEnd >= 0 ? sectionEnd : allLines.Count - 1;
                for (int i = sectionStart; i <= exclusionEnd; i++)
                {
                    linesToExclude.Add(i);
                }
            }
        }

        /// <summary>
        /// Checks if a line is a valid CSV data line (contains actual data).
        /// </summary>
        /// <param name="line">The line to check.</param>
        /// <returns>True if it's a data line, false otherwise.</returns>
        private static bool IsValidCsvDataLine(string line)
        {
            if (string.IsNullOrEmpty(line)) return false;

            // Check if line is empty or whitespace
            var trimmedLine = new string(line.Where(c => !char.IsWhiteSpace(c)).ToArray());

            // Rows made only of whitespace, commas and quote characters, such as ",,," or "","",
            // are dropped so empty template rows do not become records.
            return !string.IsNullOrEmpty(trimmedLine) && !string.IsNullOrEmpty(trimmedLine.Replace(",", "").Replace("\"", "").Replace("'", ""));
        }

        /// <summary>
        /// Shared by every import. InvariantCulture makes numbers parse with "." as the decimal
        /// separator whatever the server culture.
        /// </summary>
        private static readonly CsvConfiguration _csvConfiguration = new CsvConfiguration(CultureInfo.InvariantCulture)
        {
            HasHeaderRecord = true,
            Delimiter = ",",
            TrimOptions = TrimOptions.Trim,
            IgnoreBlankLines = true
        };

        /// <summary>
        /// Converts empty or whitespace-only strings to default property values for boolean fields.
        /// </summary>
        private class EmptyBooleanConverter : BooleanConverter
        {
            public override object? ConvertFromString(string? text, IReaderRow row, MemberMapData memberMapData)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return memberMapData.IsDefaultSet ? memberMapData.Default : false;
                return base.ConvertFromString(text, row, memberMapData);
            }
        }

        /// <summary>
        /// Converts reference display strings (e.g., "2 - POC - Per Inspector") to integer IDs.
        /// </summary>
        private class ReferenceIntegerConverter : Int32Converter
        {
            public override object? ConvertFromString(string? text, IReaderRow row, MemberMapData memberMapData)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return memberMapData.IsDefaultSet ? memberMapData.Default : 0;
                
                // Try to extract ID from display format "ID - Name"
                text = text!.Trim();
                if (text.Contains(" - "))
                {
                    var parts = text.Split(new[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
                    // "2 - POC - Per Inspector" splits into "2", "POC" and "Per Inspector", giving
                    // 2. If the first part is not an integer, base parsing runs on the whole text
                    // and throws, which is reported as InvalidData.
                    if (parts.Length > 0 && int.TryParse(parts[0].Trim(), out var id))
                    {
                        return id;
                    }
                }
                // Fall back to default int parsing
                return base.ConvertFromString(text, row, memberMapData);
            }
        }

        /// <summary>
        /// Converts reference display strings (e.g., "2 - Display Name") to nullable integer IDs.
        /// </summary>
        private class ReferenceNullableIntegerConverter : DefaultTypeConverter
        {
            public override object? ConvertFromString(string? text, IReaderRow row, MemberMapData memberMapData)
            {
                if (string.IsNullOrWhiteSpace(text))
                    return memberMapData.IsDefaultSet ? memberMapData.Default : null;
                
                // Try to extract ID from display format "ID - Name"
                text = text!.Trim();
                if (text.Contains(" - "))
                {
                    var parts = text.Split(new[] { " - " }, StringSplitOptions.RemoveEmptyEntries);
                    if (parts.Length > 0 && int.TryParse(parts[0].Trim(), out var id))
                    {
                        return id;
                    }
                }
                // Fall back to numeric parsing
                if (int.TryParse(text, out var numId))
                {
                    return numId;
                }
                return null;
            }
        }
    }
}

using System.Data;
using System.Globalization;
using System.IO;
using System.Text;
using CsvHelper;
using CsvHelper.Configuration;
using CsvHelper.TypeConversion;
using Obverel.Domain.Business.EntityImports.Exporting.Interfaces;
using Obverel.Domain.Business.EntityImports.Exporting.Models;

namespace Obverel.Domain.Business.EntityImports.Exporting;

public class CsvExporter : ICsvExporter
{
    private class DateTimeIsoConverter : ITypeConverter
    {
        public object ConvertFromString(string text, IReaderRow row, MemberMapData memberMapData)
        {
            throw new NotSupportedException();
        }

        public string? ConvertToString(object? value, IWriterRow row, MemberMapData memberMapData)
        {
            if (value is DateTime d)
                return d.ToString("o");
            if (value == null)
                return null;
            
            return value.ToString();
        }
    }

    public byte[] ConvertDataToCsvContent<T>(IEnumerable<T> data)
    {
        ArgumentNullException.ThrowIfNull(data, nameof(data));

        using var memoryStream = new MemoryStream();
        using var streamWriter = new StreamWriter(memoryStream);
        using var csvWriter = new CsvWriter(streamWriter, CultureInfo.CurrentCulture, leaveOpen: false);
        csvWriter.Context.TypeConverterCache.RemoveConverter<DateTime>();
        csvWriter.Context.TypeConverterCache.AddConverter<DateTime>(new DateTimeIsoConverter());
        var dataList = data.ToList();

        // Check if data contains dynamic dictionaries (from Dapper queries with variable columns)
        if (dataList.OfType<IDictionary<string, object>>().Any())
        {
            // Handle dynamic data - write headers from first record, then data
            DapperQueryToStreamWriter(dataList.OfType<IDictionary<string, object>>(), csvWriter);
        }
        else
        {
            // Handle static typed data using CsvHelper's built-in mapping
            csvWriter.WriteRecords(dataList);
        }

        streamWriter.Flush();
        return MarkAsUtf8Encoded(memoryStream.ToArray());
    }

    public byte[] ConvertDataToCsvContentForImport<T>(IEnumerable<InstructionRow> instructions, IEnumerable<ReferenceDataColumn> referenceDataColumns, IEnumerable<ColumnDefinition>? columns = null)
    {
        using var memoryStream = new MemoryStream();
        using var streamWriter = new StreamWriter(memoryStream);

        // Write instructions as simple text lines before the header row (v17.3)
        var instructionRows = instructions.ToList();
        if (instructionRows.Count > 0)
            WriteInstructionRows(instructionRows, streamWriter);

        // Resolve column headers
        var columnList = columns?.ToList();

        // If columns were provided, use DisplayName as the header.
        // Otherwise fall back to raw property names.
        if (columnList != null && columnList.Count > 0)
        {
            WriteHeaderRow(columnList.Select(c => c.DisplayName), streamWriter);
        }
        else
        {
            // Backward-compat path: raw property names, no required marker
            WriteHeaderRow(typeof(T).GetProperties().Select(p => p.Name), streamWriter);
        }

        // Write reference data as append rows below exported data
        var referenceDataList = referenceDataColumns?.ToList();
        if (referenceDataList is null)
            referenceDataList = new List<ReferenceDataColumn>();
        
        if (referenceDataList.Count > 0)
            WriteReferenceData(referenceDataList, streamWriter);

        streamWriter.Flush();
        return MarkAsUtf8Encoded(memoryStream.ToArray());
    }

    private static void WriteHeaderRow(
        IEnumerable<string> columnNames,
        StreamWriter streamWriter)
    {
        using var csvWriter = new CsvWriter(streamWriter, CultureInfo.CurrentCulture, leaveOpen: true);

        foreach (var name in columnNames)
            csvWriter.WriteField(name);

        csvWriter.NextRecord();
        csvWriter.Flush();
    }

    private static void WriteReferenceData(IEnumerable<ReferenceDataColumn> referenceDataColumns, StreamWriter streamWriter)
    {
        // Write blank rows to separate from exported data
        streamWriter.WriteLine();
        streamWriter.WriteLine();
        streamWriter.WriteLine();
        streamWriter.WriteLine();
        streamWriter.WriteLine();

        // Write header for reference data section
        streamWriter.WriteLine("=== REFERENCE DATA ===");
        streamWriter.WriteLine();

        // Write each column's reference data
        foreach (var column in referenceDataColumns)
        {
            streamWriter.WriteLine($"Valid values for {column.DisplayName} ({column.PropertyName}):");

            foreach (var value in column.Values)
            {
                streamWriter.WriteLine($"  {value}");
            }

            streamWriter.WriteLine();
        }

        streamWriter.WriteLine("=== END REFERENCE DATA ===");
    }

    private static void WriteInstructionRows(IEnumerable<InstructionRow> instructions, StreamWriter streamWriter)
    {
        // v17.5: Markers like "=== INSTRUCTIONS ===" are written directly (not through CSV writer)
        // so the CSV injection escape below does not apply to them.
        streamWriter.WriteLine("=== INSTRUCTIONS ===");

        // Write instruction paragraphs through CsvWriter so that literal CSV injection escape
        // characters (=, +, -, @, etc.) are prefixed with a space character (U+0020).
        // CsvHelper wraps all flat-text fields in quotation marks automatically (RFC 4180).
        var config = new CsvConfiguration(CultureInfo.CurrentCulture)
        {
            ShouldQuote = _ => true,
            InjectionOptions = InjectionOptions.Escape,
            InjectionEscapeCharacter = '\u0020'  // space prefix neutralises formula injection per OWASP
        };

        using var csvWriter = new CsvWriter(streamWriter, config, leaveOpen: true);
        foreach (var instruction in instructions)
        {
            // Concatenate all segment texts into a single flat string
            var combined = string.Concat(instruction.Segments.ConvertAll(s => s.Text));
            csvWriter.WriteField(combined);
            csvWriter.NextRecord();
        }
        csvWriter.Flush();

        streamWriter.WriteLine("=== END INSTRUCTIONS ===");
    }

    public async Task<byte[]> ConvertDataReaderToCsvContent(IDataReader reader)
    {
        ArgumentNullException.ThrowIfNull(reader, nameof(reader));

        using var memoryStream = new MemoryStream();
        using var streamWriter = new StreamWriter(memoryStream);
        using var csvWriter = new CsvWriter(streamWriter, CultureInfo.CurrentCulture, leaveOpen: false);
        csvWriter.Context.TypeConverterCache.RemoveConverter<DateTime>();
        csvWriter.Context.TypeConverterCache.AddConverter<DateTime>(new DateTimeIsoConverter());

        await DapperQueryReaderToStreamWriter(reader, csvWriter);

        await streamWriter.FlushAsync();
        return MarkAsUtf8Encoded(memoryStream.ToArray());
    }

    private static byte[] MarkAsUtf8Encoded(IEnumerable<byte> data)
    {
        return System.Text.Encoding.UTF8.GetPreamble().Concat(data).ToArray();
    }

    private static void DapperQueryToStreamWriter(IEnumerable<IDictionary<string, object>> dapperQueryResults, CsvWriter csvWriter)
    {
        bool headerWritten = false;

        foreach (var item in dapperQueryResults)
        {
            if (!headerWritten)
            {
                foreach (var key in item)
                {
                    csvWriter.WriteField(key.Key);
                }

                csvWriter.NextRecord();
                headerWritten = true;
            }

            foreach (var value in item)
            {
                csvWriter.WriteField(value.Value);
            }

            csvWriter.NextRecord();
        }

        csvWriter.Flush();
    }

    private static async Task DapperQueryReaderToStreamWriter(IDataReader reader, CsvWriter csvWriter)
    {
        // Write headers
        for (int i = 0; i < reader.FieldCount; i++)
        {
            csvWriter.WriteField(reader.GetName(i));
        }
        await csvWriter.NextRecordAsync();

        // Write data rows
        while (reader.Read())
        {
            for (int i = 0; i < reader.FieldCount; i++)
            {
                csvWriter.WriteField(reader.GetValue(i));
            }
            await csvWriter.NextRecordAsync();
        }

        await csvWriter.FlushAsync();
    }
}

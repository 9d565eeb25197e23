/*
 * One column's formatting entry in a report writer report: its column and field names, field type,
 * subtotal kind, justification and width.
 */
namespace Obverel.Domain.Models.ReportWriter;

public class ReportWriterFormat
{        
    public int Id { get; set; }
    public string ColumnName { get; set; }
    public string FieldName { get; set; }
    /// <summary>
    /// FormatId and Width are nullable, so a column can carry no format id or width.
    /// </summary>
    public int? FormatId { get; set; }
    public string FieldType { get; set; }
    public string SubtotalType { get; set; }
    public string Justification { get; set; }
    public int? Width { get; set; }   
}

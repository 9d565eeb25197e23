/*
 * Read shape of one issue's user-defined field value: its own row id, the issue and field ids, a
 * type tag, and one nullable column for each kind of value.
 */
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData;

public class ViewUdfIssueData
{
    public int IssueDataIid { get; set; }
    public int IssueIid { get; set; }
    public int FieldIid { get; set; }
    public UdfType UdfType { get; set; }
    public string? ValueString { get; set; }
    public int? ValueList { get; set; }
    public DateTime? ValueDate { get; set; }
    public int? ValueNumber { get; set; }
    public double? ValueDecimal { get; set; }
    public bool? ValueYesNo { get; set; }
    public int? ReferenceIid { get; set; }
}

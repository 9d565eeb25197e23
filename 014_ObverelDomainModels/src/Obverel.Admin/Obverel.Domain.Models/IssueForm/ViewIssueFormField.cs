/*
 * Places a field on a form, with DisplayOrder for its position, Required and RequiredOnClose
 * flags, and optional UDF ids.
 */
namespace Obverel.Domain.Models.IssueForm;

public class ViewIssueFormField
{
    public int Id { get; set; }
    public int FormId { get; set; }
    public int FieldId { get; set; }
    public int DisplayOrder { get; set; }
    public bool Required { get; set; }
    public bool RequiredOnClose { get; set; }
    public string Name { get; set; }
    public Int32? UDFId { get; set; }
    public Int32? UdfKeyId { get; set; }
}

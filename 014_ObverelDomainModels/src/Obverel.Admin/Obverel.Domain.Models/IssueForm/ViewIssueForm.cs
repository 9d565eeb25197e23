/*
 * Issue form with its fields; Active starts true and Fields starts as an empty list.
 */
namespace Obverel.Domain.Models.IssueForm;

public class ViewIssueForm
{
    public int Id { get; set; }
    public string Name { get; set; }
    public bool Active { get; set; } = true;
    public IEnumerable<ViewIssueFormField> Fields = new List<ViewIssueFormField>();
}

/*
 * Creation payload whose single value is a string, tagged as a Text field.
 */
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData;

public class CreateTextUdfIssueData : CreateSingleValueUdfIssueData<string>
{
    public virtual UdfType UdfType { get { return UdfType.Text; } }
}

/*
 * Creation payload whose single value is a nullable int, tagged as a List field.
 */
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData;

public class CreateListUdfIssueData : CreateSingleValueUdfIssueData<int?>
{
    public virtual UdfType UdfType { get { return UdfType.List; } }
}

/*
 * Creation payload whose single value is a nullable int, tagged as a Number field.
 */
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData
{
    public class CreateNumberUdfIssueData : CreateSingleValueUdfIssueData<int?>
    {
        public virtual UdfType UdfType { get { return UdfType.Number; } }
    }
}

/*
 * Creation payload whose single value is a nullable double, tagged as a Decimal field.
 */
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData
{
    public class CreateDecimalUdfIssueData : CreateSingleValueUdfIssueData<double?>
    {
        public virtual UdfType UdfType { get { return UdfType.Decimal; } }
    }
}

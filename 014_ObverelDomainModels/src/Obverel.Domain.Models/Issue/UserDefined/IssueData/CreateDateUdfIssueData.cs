/*
 * Creation payload whose single value is a nullable DateTime, tagged as a Date field.
 */
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData
{
    public class CreateDateUdfIssueData : CreateSingleValueUdfIssueData<DateTime?>
    {
        public virtual UdfType UdfType { get { return UdfType.Date; } }
    }
}

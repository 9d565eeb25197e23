/*
 * Creation payload holding several integer values, tagged with the AssociatedIssue field type.
 */
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData
{
    public class CreateAssociatedIssueUdfData : CreateMultiValueUdfIssueData
    {
        public virtual UdfType UdfType { get { return UdfType.AssociatedIssue; } }
    }
}

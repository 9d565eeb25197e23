/*
 * Creation payload whose single value is a nullable bool, tagged as a YesNo field.
 */
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData
{
    public class CreateYesNoUdfIssueData : CreateSingleValueUdfIssueData<bool?>
    {
        public virtual UdfType UdfType { get { return UdfType.YesNo; } }
    }
}

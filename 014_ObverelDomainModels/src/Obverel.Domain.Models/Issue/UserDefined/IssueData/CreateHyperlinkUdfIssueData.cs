/*
 * Creation payload whose single value is a string, tagged as a Hyperlink field.
 */
using Obverel.Domain.Models.UserDefinedFields;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData
{
    public class CreateHyperlinkUdfIssueData : CreateSingleValueUdfIssueData<string>
    {
        public virtual UdfType UdfType { get { return UdfType.Hyperlink; } }
    }
}

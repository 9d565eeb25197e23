/*
 * Abstract creation payload for fields that hold several integer values, carrying the issue
 * number, field id and reference id alongside them.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Models.Issue.UserDefined.IssueData
{
    public abstract class CreateMultiValueUdfIssueData
    {
        public int IssueNbr { get; set; }
        public int UdfId { get; set; }
        public int ReferenceIid { get; set; }
        public IEnumerable<int> Values { get; set; }
    }
}

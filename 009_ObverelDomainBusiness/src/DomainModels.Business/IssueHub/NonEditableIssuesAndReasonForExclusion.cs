/*
 * Pairs one reason string with a list of integer issues that share it.
 */
using System.Collections.Generic;

namespace Obverel.Domain.Business.IssueHub
{
    public class NonEditableIssuesAndReasonForExclusion
    {
        public string Reason;
        public List<int> Issues;
        /// <summary>
        /// Keeps the caller's list itself, not a copy.
        /// </summary>
        public NonEditableIssuesAndReasonForExclusion(string reason, List<int> issues)
        {
            Reason = reason;
            this.Issues = issues;
        }
         /// <summary>
         /// Starts with an empty reason and an empty list, not null.
         /// </summary>
         public NonEditableIssuesAndReasonForExclusion()
        {
            Reason = "";
            this.Issues = new List<int>();
        }
    }
}

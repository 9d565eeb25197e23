/*
 * Abstract creation payload that pairs a field id and a reference id with one typed value.
 */
namespace Obverel.Domain.Models.Issue.UserDefined.IssueData
{
    public abstract class CreateSingleValueUdfIssueData<T>
    {
        public int UdfId { get; set; }
        public int ReferenceIid { get; set; }
        public T Value { get; set; }
    }
}

/*
 * Adds ActivityBy and a local-time ActivityDate to a column dictionary and returns it;
 * IDictionary.Add throws if either key already exists.
 */
using Obverel.Domain.Models.Issue.Update;

namespace Obverel.Domain.DataAccess.Repository.Issues.Update;

internal static class PatchIssueExtensions
{
    public static IDictionary<string, object> AddActivityBy(this IDictionary<string, object> list, string initiatingUserId)
    {
        list.Add("ActivityBy", initiatingUserId);
        list.Add("ActivityDate", DateTime.Now);
        return list;
    }

}

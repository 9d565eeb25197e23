/*
 * One sortable column, Id, which is 0 and so also the default.
 */
namespace Obverel.Domain.Models.IssueHubViews
{
    public enum IssueHubViewSortOptions
    {
        Id
    }
}
